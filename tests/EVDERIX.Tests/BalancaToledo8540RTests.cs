/*
 * Tests the remote-scale module against a simulated TCP scale that holds two tickets, weighing
 * 15320 and 42870. After a config round trip, GET_TICKETS polls the scale. The test then checks
 * the ticket values, the messages the scale received, the day file written under Data, and that a
 * repeated read gives the same reply.
 */
using System;
using System.IO;
using System.Linq;
using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class BalancaToledo8540RTests
    {
        private const string Id = "{0957334A-B4D2-45B6-AF01-49509FD02750}";

        public BalancaToledo8540RTests()
        {
            Modules.Load("Lorrara.EVDERIX.Balanca.Toledo8540Remota.dll");
        }

        [Fact]
        public void ConfigRoundTripsAndTicketsPolledWithEnqAreAcknowledgedAndKeptInTheDayFile()
        {
            // The scale listens on a free local port, and that port is then written into the
            // module's config.
            using (var scale = new Toledo8540Remote(Modules.FreePort(), 15320, 42870))
            {
                var port = scale.Port.ToString();
                Assert.Equal("OK", Modules.Execute(Id, "SET_CONFIG", "device_id", "tol1", "ip", "127.0.0.1", "port", port, "idletime", "10")["status"]);
                var config = Modules.Execute(Id, "GET_CONFIG", "device_id", "tol1");
                Assert.Equal(new[] { "127.0.0.1", port, "10" }, new[] { config["ip"], config["port"], config["idletime"] });
                Assert.Equal("BALANCA_REMOTA", Modules.Execute(Id, "GET_INFO", "device_id", "tol1")["deviceType"]);

                var tickets = Modules.Execute(Id, "GET_TICKETS", "device_id", "tol1");
                // Collects the text of one named param across every ticket result in the reply
                // XML, in document order.
                Func<string, string[]> values = name => tickets.Xml.SelectNodes("//result[@name='ticket']/param[@name='" + name + "']").Cast<System.Xml.XmlNode>().Select(n => n.InnerText).ToArray();
                Assert.Equal(new[] { "15320", "42870" }, values("peso"));
                Assert.Equal(new[] { "1", "2" }, values("controle"));
                // Each ENQ poll is answered with a ticket, which the module acknowledges with its
                // six-digit control number. Only the first five messages are compared because
                // polling carries on.
                Assert.Equal(new[] { "ENQ", "ACK 000001", "ENQ", "ACK 000002", "ENQ" }, scale.Received.ToArray().Take(5));
                // The file name is built from the device id and today's date in ddMMyyyy form.
                Assert.True(File.Exists(Path.Combine("Data", "EVDERIX_BalancaRemota_Tickets_tol1_" + DateTime.Now.ToString("ddMMyyyy") + ".xml")));
                // A second read returns identical text, so tickets already returned still appear
                // in GET_TICKETS.
                Assert.Equal(tickets.Text, Modules.Execute(Id, "GET_TICKETS", "device_id", "tol1").Text);
                // SET_CONFIG closes the connection, which ends the ENQ polling.
                Modules.Execute(Id, "SET_CONFIG", "device_id", "tol1", "ip", "127.0.0.1", "port", port, "idletime", "10");
            }
        }
    }
}
