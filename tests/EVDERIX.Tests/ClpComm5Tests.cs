using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class ClpComm5Tests
    {
        private const string Id = "{7886283D-D5DB-D4E3-0E05-38FB4A8C0065E}";

        public ClpComm5Tests()
        {
            Modules.Load("Lorrara.EVDERIX.Clp.Comm5.dll");
        }

        [Fact]
        public void GatePulsesWaitForTheCrushInputAndLightsAndSensorsFollowTheBoard()
        {
            // Cancela1 closed (input 15 on); its pulse output 1 flips inputs 16 (open) and 15 (closed); Sensor1 (input 14) on.
            using (var board = new Comm5Clp(Modules.FreePort(), 0x6000))
            {
                board.Gates[1] = new[] { 16, 15 };
                Clp.SetConfig(Id, "c5a", board.Port, "sensorAbertaCancela1", "16", "sensorFechadaCancela1", "15", "sensorEsmagCancela1", "13",
                    "VerdeSemaforo1", "2", "VermSemaforo1", "6");
                var config = Modules.Execute(Id, "GET_CONFIG", "config_id", "c5a");
                var pairs = config.Xml.SelectNodes("//result").Cast<XmlNode>().SelectMany(n => new[] { n.Attributes["name"].Value, n.InnerText });
                Assert.True(Modules.Execute(Id, "SET_CONFIG", new[] { "config_id", "c5a" }.Concat(pairs).ToArray()).Success);
                Assert.Equal(config.Text, Modules.Execute(Id, "GET_CONFIG", "config_id", "c5a").Text);
                Assert.Equal("13", config["sensorEsmagCancela1"]);
                Assert.Equal("CLP", Modules.Execute(Id, "GET_INFO")["deviceType"]);

                Clp.Steps(Id, "c5a", "Cancela1 statusCancela FECHADO", "Cancela1 abrirCancela OK", "Cancela1 statusCancela ABERTO");
                new Thread(() => { Thread.Sleep(1500); board.SetInput(13, true); }).Start();
                Clp.Steps(Id, "c5a", "Cancela1 fecharCancela OK", "Cancela1 abrirCancela OK", "Reset1 reset OK",
                    "Semaforo1 abrirSemaforo OK", "Semaforo1 statusSemaforo ABERTO", "Semaforo1 fecharSemaforo OK", "Sensor1 statusSensor PRESENTE");
                Assert.False(board.Input(16));

                // Unconfigured devices use their fixed positions: Semaforo2 green is output 5, Cancela2 (output 4) reads open on input 8.
                Clp.Steps(Id, "c5a", "Semaforo2 abrirSemaforo OK", "Semaforo2 statusSemaforo ABERTO");
                board.Gates[4] = new[] { 8, 7 };
                board.SetInput(8, true);
                Clp.Steps(Id, "c5a", "Cancela2 fecharCancela OK");
                Assert.False(board.Input(8));

                // A command that comes while another waits on the crush input waits for it instead of using its link.
                board.SetInput(13, false);
                Clp.Steps(Id, "c5a", "Cancela1 abrirCancela OK");
                var light = Task.Run(() => { Thread.Sleep(500); return Clp.Execute(Id, "c5a", "Semaforo1", "abrirSemaforo")["result"]; });
                new Thread(() => { Thread.Sleep(8000); board.SetInput(13, true); }).Start();
                Clp.Steps(Id, "c5a", "Cancela1 fecharCancela OK");
                Assert.Equal("OK", light.Result);
                Assert.Equal(new[] { "SET 1", "RESET 1", "SET 1", "RESET 1", "SET 1", "RESET 1", "SET 1", "RESET 1", "RESET 6", "SET 2", "RESET 2", "SET 6",
                    "RESET 3", "SET 5", "SET 4", "RESET 4", "SET 1", "RESET 1", "SET 1", "RESET 1", "RESET 6", "SET 2" }, board.Commands);

                Assert.Contains("Comando não encontrado", Clp.Execute(Id, "c5a", "Cancela1", "GetStatus").Error);
                Assert.NotNull(Clp.Execute(Id, "c5a", "Cancela9", "abrirCancela").Error);
            }
        }
    }
}
