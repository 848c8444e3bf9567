/*
 * Runs the Toledo PcLink6 module against a fake board reached at its own loopback address. One
 * input byte serves both the sensors and the gate end positions. Opening a gate sets its end bit,
 * closing clears it, and a board that never answers becomes an error.
 */
using System.Linq;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class ClpToledoPcLink6Tests
    {
        private const string Id = "{883086F2-FDB7-4C92-B5A3-3AAC94866BFB}";

        public ClpToledoPcLink6Tests()
        {
            Modules.Load("Lorrara.EVDERIX.Clp.ToledoPcLink6.dll");
        }

        private static string Execute(string config, string device, string action)
        {
            return Modules.Execute(Id, "EXECUTE", "config_id", config, "device_id", device, "action", action)["result"];
        }

        [Fact]
        public void ConfigRoundTripsAndGatesAndSensorsGoThroughTheConsole()
        {
            // inputs 0 and 1 confirm gates 1 and 2, inputs 4 and 6 are their ends; gate 2 starts open
            using (var board = new PcLinkBoard("127.0.0.31", "in=" + 0b0100_0011, "out=0").Gate(0, 1 << 4).Gate(1, 1 << 6))
            {
                Assert.Equal("OK", Modules.Execute(Id, "SET_CONFIG", "config_id", "clp31", "device_id", "clp31", "ip", "127.0.0.31", "porta", "502", "versaoPcLink", "7")["status"]);
                var config = Modules.Execute(Id, "GET_CONFIG", "config_id", "clp31");
                Assert.Equal(new[] { "127.0.0.31", "502", "7" }, new[] { config["ip"], config["porta"], config["versaoPcLink"] });
                var info = Modules.Execute(Id, "GET_INFO");
                Assert.Equal(new[] { Id, "CLP" }, new[] { info["id"], info["deviceType"] });

                // Sensor N reads input bit N, and 0b0100_0011 has bits 0, 1 and 6 set.
                Assert.Equal("PRESENTE PRESENTE AUSENTE AUSENTE AUSENTE AUSENTE PRESENTE AUSENTE",
                    string.Join(" ", Enumerable.Range(0, 8).Select(i => Execute("clp31", "Sensor" + i, "statusSensor"))));

                // Gate 1's end is bit 4, which is clear at the start, so the gate reads FECHADO
                // until opened.
                Assert.Equal("FECHADO", Execute("clp31", "Cancela1", "statusCancela"));
                Assert.Equal("OK", Execute("clp31", "Cancela1", "abrirCancela"));
                Assert.Equal("ABERTO", Execute("clp31", "Cancela1", "statusCancela"));
                Assert.Equal("OK", Execute("clp31", "Cancela2", "fecharCancela"));
                Assert.Equal("FECHADO", Execute("clp31", "Cancela2", "statusCancela"));
                // The open set bit 4 and the close cleared bit 6, so 0b0100_0011 became
                // 0b0001_0011, and no output is left on.
                Assert.Equal(0b0001_0011, board.In);
                Assert.Equal(0, board.Out);
            }
        }

        [Fact]
        public void BoardThatDoesNotAnswerIsAnError()
        {
            Modules.Execute(Id, "SET_CONFIG", "config_id", "clp39", "device_id", "clp39", "ip", "127.0.0.39");
            var reply = Modules.Execute(Id, "EXECUTE", "config_id", "clp39", "device_id", "Sensor0", "action", "statusSensor");
            Assert.Contains("PcLink retornou -1", reply.Error);
        }
    }
}
