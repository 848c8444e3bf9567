using Devices;
using EVDERIX.Tests.Support;
using System.Threading.Tasks;
using Xunit;

namespace EVDERIX.Tests
{
    public class ClpDorlevoComm5Tests
    {
        private const string Id = "{AF965B19-9F00-2665-4E05-38FB4A8C0754E}";

        public ClpDorlevoComm5Tests()
        {
            Modules.Load("Lorrara.EVDERIX.Clp.Dorlevo.Comm5.dll");
        }

        [Fact]
        public void GateOpensAndClosesWithItsPulsesAndSensorReadsTheBoard()
        {
            // Crush input 3 clear and sensor input 4 on; the open pulse (output 2) and the close pulse (output 1) flip input 2.
            using (var board = new Comm5Clp(Modules.FreePort(), 0xC))
            {
                board.Gates[1] = board.Gates[2] = new[] { 2 };
                Assert.Equal("OK", Clp.SetConfig(Id, "dor1", board.Port)["status"]);
                Assert.Equal(board.Port.ToString(), Modules.Execute(Id, "GET_CONFIG", "config_id", "dor1")["porta"]);
                Assert.Equal("Biblioteca para interface CLP da Comm5 na Dorlevo", Modules.Execute(Id, "GET_INFO")["nome"]);

                Clp.Steps(Id, "dor1", "Cancela statusCancela FECHADO", "Cancela abrirCancela OK", "Cancela statusCancela ABERTO", "Cancela abrirCancela OK",
                    "Cancela fecharCancela OK", "Cancela statusCancela FECHADO", "Cancela abrirCancela OK", "Reset reset OK", "Sensor statusSensor PRESENTE");
                Assert.False(board.Input(2));
                Assert.Equal(new[] { "SET 2", "RESET 2", "SET 1", "RESET 1", "SET 2", "RESET 2", "SET 1", "RESET 1" }, board.Commands);
                Assert.Contains("Comando não encontrado", Clp.Execute(Id, "dor1", "Cancela", "Abrir").Error);

                // Callers at once take the board's one link in turn.
                var results = new string[8];
                Parallel.For(0, results.Length, i => results[i] = Clp.Execute(Id, "dor1", i % 2 == 0 ? "Sensor" : "Cancela", i % 2 == 0 ? "statusSensor" : "statusCancela")["result"]);
                Assert.Equal(new[] { "PRESENTE", "FECHADO", "PRESENTE", "FECHADO", "PRESENTE", "FECHADO", "PRESENTE", "FECHADO" }, results);
            }
        }
    }
}
