/*
 * Tests the relay gate module against a simulated HTTP relay board that needs login op and
 * segredo. Status is read from the relay, and open and close send pulses carrying the configured
 * output and time. An address with nothing listening and a wrong password both give INDEFINIDO.
 */
using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class CancelaVIDTests
    {
        private const string Id = "{CF9B17A3-9571-473B-A9B7-BFEDFA98F969}";

        public CancelaVIDTests()
        {
            Modules.Load("Lorrara.EVDERIX.CancelaVID.dll");
        }

        [Fact]
        public void ConfigRoundTripsAndGateMovesWithTheRelay()
        {
            using (var gate = new Vid8Gate(Modules.FreePort(), "op", "segredo"))
            {
                var ip = "127.0.0.1:" + gate.Port;
                Assert.Equal("OK", Modules.Execute(Id, "SET_CONFIG", "device_id", "vid1", "ip", ip, "saida", "2", "tempo", "5", "usuario", "op", "senha", "segredo")["status"]);
                var config = Modules.Execute(Id, "GET_CONFIG", "device_id", "vid1");
                // GET_CONFIG returns the stored host:port, relay settings and credentials as they
                // were set.
                Assert.Equal(new[] { ip, "2", "5", "op", "segredo" }, new[] { config["ip"], config["saida"], config["tempo"], config["usuario"], config["senha"] });

                Assert.Equal("FECHADO", Modules.Execute(Id, "GET_STATUS", "device_id", "vid1")["status"]);
                Modules.Execute(Id, "ABRIR_CANCELA", "device_id", "vid1");
                // The pulse from ABRIR_CANCELA shows as ABERTO on the next status read.
                Assert.Equal("ABERTO", Modules.Execute(Id, "GET_STATUS", "device_id", "vid1")["status"]);
                Modules.Execute(Id, "ABRIR_CANCELA", "device_id", "vid1");
                Modules.Execute(Id, "FECHAR_CANCELA", "device_id", "vid1");
                Assert.Equal("FECHADO", Modules.Execute(Id, "GET_STATUS", "device_id", "vid1")["status"]);
                // Only two pulses are logged for the three commands, and each is no=2 time=5,
                // taken from saida 2 and tempo 5.
                Assert.Equal(new[] { "no=2 time=5", "no=2 time=5" }, gate.Pulses);
            }
        }

        [Fact]
        public void WrongIpOrCredentialsGiveIndefinido()
        {
            using (var gate = new Vid8Gate(Modules.FreePort(), "op", "segredo"))
            {
                // A fresh free port has no listener, so status can't be read.
                Modules.Execute(Id, "SET_CONFIG", "device_id", "vid2", "ip", "127.0.0.1:" + Modules.FreePort(), "saida", "1", "tempo", "3", "usuario", "op", "senha", "segredo");
                Assert.Equal("INDEFINIDO", Modules.Execute(Id, "GET_STATUS", "device_id", "vid2")["status"]);
                // This is the same reachable board, but senha errada does not match the board's
                // login.
                Modules.Execute(Id, "SET_CONFIG", "device_id", "vid2", "ip", "127.0.0.1:" + gate.Port, "saida", "1", "tempo", "3", "usuario", "op", "senha", "errada");
                Assert.Equal("INDEFINIDO", Modules.Execute(Id, "GET_STATUS", "device_id", "vid2")["status"]);
            }
        }
    }
}
