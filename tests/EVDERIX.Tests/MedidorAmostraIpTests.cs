/*
 * Tests the IP sample-meter module against a SampleMeter server on a free port, built with product
 * MILHO and the values 14.2 and 22.5. The module is configured with host:port and the sample list.
 * The test reads a result and checks it against what the meter sent, through GET_RESULTADO,
 * GET_ULTIMO and GET_HISTORICO. It then stops and restarts capture and counts the connections.
 */
using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class MedidorAmostraIpTests
    {
        private const string Id = "{6814360C-D80C-42E5-85D2-9D3D27BCD400}";

        public MedidorAmostraIpTests()
        {
            Modules.Load("Lorrara.EVDERIX.MedidorAmostra.Ip.dll");
        }

        [Fact]
        public void ConfigRoundTripsAndTheMetersTextBecomesStoredSamples()
        {
            using (var meter = new SampleMeter(Modules.FreePort(), 500, "MILHO", 14.2m, 22.5m))
            {
                // The module takes "host:port" in portName for its TCP connection.
                var portName = "127.0.0.1:" + meter.Port;
                Assert.Equal("OK", Modules.Execute(Id, "SET_CONFIG", "device_id", "ip1", "portName", portName, "idleTime", "10", "captureTime", "5",
                    "waitBuffer", "200", "lastHistoryTime", "5", "amostras", MedidorAmostra.Amostras)["status"]);
                var config = Modules.Execute(Id, "GET_CONFIG", "device_id", "ip1");
                Assert.Equal(new[] { portName, "10", "5", "200" }, new[] { config["portName"], config["idleTime"], config["captureTime"], config["waitBuffer"] });
                // The three amostra nodes come from the MedidorAmostra.Amostras list given to
                // SET_CONFIG.
                Assert.Equal(3, config.Xml.SelectNodes("//result[@name='amostras']/amostra").Count);
                Assert.Equal("MEDIDOR_AMOSTRA", Modules.Execute(Id, "GET_INFO", "device_id", "ip1")["deviceType"]);
                Assert.Equal("1", Modules.Execute(Id, "GET_STATUS", "device_id", "ip1")["status"]);

                var resultado = Modules.Execute(Id, "GET_RESULTADO", "device_id", "ip1");
                // Humidity comes back as "14.20" with two decimals, while temperature stays
                // "22.5".
                Assert.Equal(new[] { "14.20", "22.5" }, new[] { MedidorAmostra.Values(resultado, "umidade")[0], MedidorAmostra.Values(resultado, "temperatura")[0] });
                var numero = int.Parse(MedidorAmostra.Values(resultado, "amostra")[0]);
                // The sample number must be one the meter actually sent.
                Assert.Contains(numero, meter.Sent.ToArray());
                // GET_ULTIMO may return a newer number, since the meter keeps sending, so it is
                // compared with >=.
                Assert.True(int.Parse(MedidorAmostra.Values(Modules.Execute(Id, "GET_ULTIMO", "device_id", "ip1"), "amostra")[0]) >= numero);
                // History for dias 0 lists the number padded to four digits, e.g. 7 becomes
                // "0007".
                Assert.Contains(numero.ToString("D4"), MedidorAmostra.Values(Modules.Execute(Id, "GET_HISTORICO", "device_id", "ip1", "dias", "0"), "amostra"));

                Assert.Equal("OK", Modules.Execute(Id, "PARAR_CAPTURA", "device_id", "ip1")["status"]);
                Assert.Equal("0", Modules.Execute(Id, "GET_STATUS", "device_id", "ip1")["status"]);
                Assert.Equal("OK", Modules.Execute(Id, "INICIAR_CAPTURA", "device_id", "ip1")["status"]);
                Assert.Equal("1", Modules.Execute(Id, "GET_STATUS", "device_id", "ip1")["status"]);
                // Restarting capture opens a new connection. Exactly two connections (one before
                // the stop, one after) show that capture made no extra reconnects within the 2 s
                // wait.
                Modules.Until(() => meter.Connections >= 2, 2000);
                Assert.Equal(2, meter.Connections);
                Modules.Execute(Id, "PARAR_CAPTURA", "device_id", "ip1");
            }
        }
    }
}
