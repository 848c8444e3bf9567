/*
 * Runs the HI DIO605 module against a Modbus server. Gate and light states live in holding
 * registers, where 0 reads closed, 1 open and 2 undefined. A gate given LadOpenCancela2 is pulsed
 * through that coil instead.
 */
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class ClpHIDIO605Tests
    {
        private const string Id = "{1DEEBFEB-B17E-D430-4E06-38FB4A8C02CBB}";

        public ClpHIDIO605Tests()
        {
            Modules.Load("Lorrara.EVDERIX.Clp.HI.DIO605.dll");
        }

        [Fact]
        public void GatesLightsAndSensorsGoThroughModbusRegistersAndCoils()
        {
            // Sensor1 present (0), Sensor2 clear (1); Cancela2 moving (2); the rest 0.
            using (var board = new ModbusServer("hr:31112=0,1", "hr:31132=2"))
            {
                Assert.Equal("OK", Clp.SetConfig(Id, "hi1", board.Port, "LadOpenCancela2", "100")["status"]);
                var config = Modules.Execute(Id, "GET_CONFIG", "config_id", "hi1");
                // EndCancela1 was not sent and comes back as its default, 31131.
                Assert.Equal(new[] { board.Port.ToString(), "31131", "100" }, new[] { config["porta"], config["EndCancela1"], config["LadOpenCancela2"] });
                Assert.Equal("CLP", Modules.Execute(Id, "GET_INFO")["deviceType"]);

                Clp.Steps(Id, "hi1", "Cancela1 statusCancela FECHADO", "Cancela1 abrirCancela OK", "Cancela1 statusCancela ABERTO", "Cancela1 abrirCancela OK",
                    "Semaforo2 abrirSemaforo OK", "Semaforo2 statusSemaforo ABERTO", "Semaforo2 fecharSemaforo OK", "Semaforo1 statusSemaforo FECHADO",
                    "Sensor1 statusSensor PRESENTE", "Sensor2 statusSensor AUSENTE", "Cancela2 statusCancela INDEFINIDO", "Cancela2 abrirCancela OK", "Reset reset OK");
                // Lets any write made after a reply reach the list before it is compared.
                System.Threading.Thread.Sleep(200);
                // The second open of Cancela1 writes nothing, since its register already holds 1.
                // Cancela2 gets a pulse on coil 100: first 1, then 0.
                Assert.Equal(new[] { "hr 31131 1", "hr 31136 1", "hr 31136 0", "co 100 1", "co 100 0" }, board.Writes);
                Assert.NotNull(Clp.Execute(Id, "hi1", "Cancela1", "Abrir").Error);
            }
        }
    }
}
