/*
 * Runs the Digitaq Webserver 2 module against a local fake board. It stores config dq1, reads the
 * defaults back, then checks gate and light actions against two things on the board: its relay
 * array and the raw request lines it received.
 */
using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class ClpDigitaqWebserveTests
    {
        private const string Id = "{3DA31F52-AE23-46D7-9D82-6DDEB22F818E}";

        public ClpDigitaqWebserveTests()
        {
            Modules.Load("Lorrara.EVDERIX.Clp.DigitaqWebserver2.dll");
        }

        private static string Execute(string device, string action)
        {
            return Modules.Execute(Id, "EXECUTE", "config_id", "dq1", "device_id", device, "action", action)["result"];
        }

        [Fact]
        public void GatesAndLightsSwitchTheirConfiguredRelays()
        {
            ModuleInfo.AssertInfo(Id, "Biblioteca para interface CLP da Digitaq Webserver 2", "CLP");
            using (var board = new DigitaqWebserver(Modules.FreePort(), "123"))
            {
                Assert.Equal("OK", Modules.Execute(Id, "SET_CONFIG", "config_id", "dq1", "ip", "127.0.0.1", "porta", board.Port.ToString(), "pin", "123", "releCancela1", "3")["status"]);
                var config = Modules.Execute(Id, "GET_CONFIG", "config_id", "dq1");
                // Only releCancela1 was sent, so the other relays show the defaults 2, 5 and 8,
                // and releSemaforo5 is empty.
                Assert.Equal(new[] { "127.0.0.1", board.Port.ToString(), "123", "3", "2", "5", "8", "" },
                    new[] { config["ip"], config["porta"], config["pin"], config["releCancela1"], config["releCancela2"], config["releSemaforo1"], config["releSemaforo4"], config["releSemaforo5"] });

                Assert.Equal("OK", Execute("Cancela1", "abrirCancela"));
                Assert.Equal(1, board.Relays[3]);
                Assert.Equal("ABERTO", Execute("Cancela1", "statusCancela"));
                Assert.Equal("OK", Execute("Cancela1", "fecharCancela"));
                Assert.Equal("OK", Execute("Semaforo1", "abrirSemaforo"));
                Assert.Equal(new[] { 0, 0, 0, 0, 0, 1, 0, 0, 0 }, board.Relays);
                Assert.Equal("INDEFINIDO", Execute("Semaforo5", "statusSemaforo"));
                // Each action starts with a /st read. A switch then sends the relay and state: /31
                // for relay 3 on, /30 for off and /51 for relay 5, with the pin after the colon.
                // Semaforo5 has no relay and sends nothing.
                Assert.Equal(new[] { "GET /st:123", "GET /31:123", "GET /st:123", "GET /st:123", "GET /30:123", "GET /st:123", "GET /51:123" }, board.Requests);
            }
        }
    }
}
