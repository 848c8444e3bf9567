/*
 * Runs the Saturno module against a fake barrier that logs one-letter commands. It checks that the
 * gate moves only when its state calls for it and that the sensor follows the barrier's flag.
 */
using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class ClpSaturnoTests
    {
        private const string Id = "{D9BB877A-AE17-74A7-2E05-38FB4A8C0F5F6}";

        public ClpSaturnoTests()
        {
            Modules.Load("Lorrara.EVDERIX.Clp.Saturno.dll");
        }

        [Fact]
        public void BarrierMovesOnlyWhenNeededAndStatusReadsTheSetPointLine()
        {
            using (var barrier = new SaturnoBarrier(Modules.FreePort(), 10, 90, false))
            {
                Assert.Equal("OK", Clp.SetConfig(Id, "sat1", barrier.Port)["status"]);
                Assert.Equal(barrier.Port.ToString(), Modules.Execute(Id, "GET_CONFIG", "config_id", "sat1")["porta"]);
                Assert.Equal("Biblioteca para interface CLP da Saturno", Modules.Execute(Id, "GET_INFO")["nome"]);

                Clp.Steps(Id, "sat1", "Cancela1 statusCancela FECHADO", "Cancela1 abrirCancela OK", "Cancela1 statusCancela ABERTO", "Cancela1 abrirCancela OK",
                    "Cancela1 fecharCancela OK", "Cancela1 statusCancela FECHADO", "Sensor01 statusSensor PRESENTE");
                // Clearing the flag turns the sensor to AUSENTE.
                barrier.SensorClear = true;
                Clp.Steps(Id, "sat1", "Sensor01 statusSensor AUSENTE");
                // Each action starts with an s status read. Only the first open adds p and the
                // close adds o, so the repeated open sends s alone.
                Assert.Equal("s s p s s s o s s s", string.Join(" ", barrier.Commands));
                Assert.NotNull(Clp.Execute(Id, "sat1", "Cancela1", "Abrir").Error);
            }
        }
    }
}
