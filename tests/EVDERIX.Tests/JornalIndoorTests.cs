/*
 * Drives the indoor-panel device module through its command interface, with a simulated serial
 * panel on the other end of a port pair. The test stores a serial configuration and reads it back
 * key by key. It checks the module's identity, then sends a message and watches both what the
 * panel receives and how the reported status changes around the send. Finally it sets the status
 * by hand in both directions.
 */
using Devices;
using EVDERIX.Tests.Support;
using System.Linq;
using Xunit;

namespace EVDERIX.Tests
{
    public class JornalIndoorTests
    {
        private const string Id = "{E37169B9-E08E-4849-95AC-FAB7EA44D4F5}";

        public JornalIndoorTests()
        {
            Modules.Load("Lorrara.EVDERIX.JornalIndoor.dll");
        }

        [Fact]
        public void ConfigRoundTripsMessageReachesThePanelAndStatusFollowsThePort()
        {
            using (var pair = new SerialPair())
            using (var panel = new JornalIndoorPanel(pair.DevicePort, 9600))
            {
                // Flat key/value list that the loop below reads in pairs: even indexes are keys
                // and odd indexes are the values expected back. The driver side of the pair is the
                // port the module opens.
                var config = new[] { "portName", pair.DriverPort, "baudrate", "9600", "databits", "8", "stopbits", "1", "parity", "0",
                    "dtrEnable", "True", "rtsEnable", "False", "handshake", "0", "idleTime", "30" };
                Assert.Equal("OK", Modules.Execute(Id, "SET_CONFIG", new[] { "device_id", "j1" }.Concat(config).ToArray())["status"]);
                var stored = Modules.Execute(Id, "GET_CONFIG", "device_id", "j1");
                // Steps by 2 to walk the pairs, e.g. i=0 compares stored["portName"] with
                // pair.DriverPort and i=2 compares stored["baudrate"] with "9600".
                for (int i = 0; i < config.Length; i += 2)
                    Assert.Equal(config[i + 1], stored[config[i]]);
                var info = Modules.Execute(Id, "GET_INFO");
                Assert.Equal(new[] { Id, "JORNAL_INDOOR" }, new[] { info["id"], info["deviceType"] });

                // The status reads "1" before any message and "0" once the message has reached the
                // panel, so these two checks bracket the send.
                Assert.Equal("1", Modules.Execute(Id, "GET_STATUS", "device_id", "j1")["status"]);
                Assert.Equal("OK", Modules.Execute(Id, "SET_MENSAGEM", "device_id", "j1", "mensagem", "Doca 3: caminhao ABC1234")["result"]);
                // Polls until the panel has decoded some text, so the message assertion does not
                // race the serial write.
                Modules.Until(() => panel.Text != null);
                Assert.Equal(new[] { "Doca 3: caminhao ABC1234" }, panel.Messages);
                Assert.Equal("0", Modules.Execute(Id, "GET_STATUS", "device_id", "j1")["status"]);

                // SET_STATUS overrides the status directly, and each of the two values is written
                // and read back.
                Assert.Equal("OK", Modules.Execute(Id, "SET_STATUS", "device_id", "j1", "status", "1")["status"]);
                Assert.Equal("1", Modules.Execute(Id, "GET_STATUS", "device_id", "j1")["status"]);
                Modules.Execute(Id, "SET_STATUS", "device_id", "j1", "status", "0");
                Assert.Equal("0", Modules.Execute(Id, "GET_STATUS", "device_id", "j1")["status"]);
            }
        }
    }
}
