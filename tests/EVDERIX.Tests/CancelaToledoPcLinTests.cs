using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class CancelaToledoPcLinTests
    {
        private const string Id = "{89CF3C3E-9661-423E-B914-045687194876}";

        public CancelaToledoPcLinTests()
        {
            Modules.Load("Lorrara.EVDERIX.Cancela.ToledoPcLink6.dll");
        }

        [Fact]
        public void ConfigRoundTripsAndGateFollowsTheBoard()
        {
            // Gate(2, 1 << 5) ties the board to output 2 and input mask 1 << 5, matching saida 2
            // and entrada 5 below.
            using (var board = new PcLinkBoard("127.0.0.20", "in=0", "out=0").Gate(2, 1 << 5))
            {
                Assert.Equal("OK", Modules.Execute(Id, "SET_CONFIG", "device_id", "cancela20", "ip", "127.0.0.20", "saida", "2", "entrada", "5")["status"]);
                var config = Modules.Execute(Id, "GET_CONFIG", "device_id", "cancela20");
                Assert.Equal(new[] { "127.0.0.20", "2", "5" }, new[] { config["ip"], config["saida"], config["entrada"] });
                var info = Modules.Execute(Id, "GET_INFO");
                Assert.Equal(new[] { Id, "CANCELA" }, new[] { info["id"], info["deviceType"] });

                Assert.Equal("FECHADO", Modules.Execute(Id, "GET_STATUS", "device_id", "cancela20")["status"]);
                Assert.Equal("ABERTO", Modules.Execute(Id, "ABRIR_CANCELA", "device_id", "cancela20")["status"]);
                // saida 2 becomes the output mask 1 << 2, which is 4.
                Assert.Equal(1 << 2, board.Out);
                var status = Modules.Execute(Id, "GET_STATUS", "device_id", "cancela20");
                // While the gate is open, statusFirex reports 1.
                Assert.Equal(new[] { "ABERTO", "1" }, new[] { status["status"], status["statusFirex"] });

                Modules.Execute(Id, "ABRIR_CANCELA", "device_id", "cancela20");
                // After the second open, the board holds entrada's bit, 1 << 5 = 32, on its
                // inputs.
                Assert.Equal(1 << 5, board.In);
                Assert.Equal("FECHADO", Modules.Execute(Id, "FECHAR_CANCELA", "device_id", "cancela20")["status"]);
                Assert.Equal("FECHADO", Modules.Execute(Id, "GET_STATUS", "device_id", "cancela20")["status"]);
                // Closing clears that input bit again.
                Assert.Equal(0, board.In);
            }
        }

        [Fact]
        public void BoardThatDoesNotAnswerGivesIndefinido()
        {
            Modules.Execute(Id, "SET_CONFIG", "device_id", "cancela21", "ip", "127.0.0.21", "saida", "0", "entrada", "0");
            Assert.Equal("INDEFINIDO", Modules.Execute(Id, "GET_STATUS", "device_id", "cancela21")["status"]);
        }
    }
}
