using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class ClpCapitalTests
    {
        private const string Id = "{8EF13751-E5C5-4128-96D8-F7EF0BAE5FFF}";

        public ClpCapitalTests()
        {
            Modules.Load("Lorrara.EVDERIX.Clp.Capital.dll");
        }

        [Fact]
        public void GatesLightsSensorsAndResetsDriveTheOutputByte()
        {
            using (var clp = new CapitalClp(Modules.FreePort(), 2))
            {
                Assert.Equal("OK", Clp.SetConfig(Id, "cap1", clp.Port)["status"]);
                var config = Modules.Execute(Id, "GET_CONFIG", "config_id", "cap1");
                Assert.Equal(new[] { "127.0.0.1", clp.Port.ToString() }, new[] { config["ip"], config["porta"] });
                Assert.Equal("CLP", Modules.Execute(Id, "GET_INFO")["deviceType"]);

                Clp.Steps(Id, "cap1", "Cancela1 abrirCancela OK", "Cancela2 abrirCancela OK", "Cancela3 abrirCancela OK", "CancelaLateral abrirCancela OK",
                    "CancelaLateral statusCancela ABERTO", "Cancela1 fecharCancela OK", "CancelaLateral statusCancela FECHADO",
                    "Semaforo_2 abrirSemaforo OK", "Semaforo_2 statusSemaforo ABERTO", "Semaforo_1 statusSemaforo FECHADO",
                    "Semaforo_3 abrirSemaforo OK", "Semaforo_3 statusSemaforo ABERTO", "Semaforo_4 abrirSemaforo OK", "Semaforo_4 statusSemaforo ABERTO", "Reset2 reset OK", "Semaforo_3 statusSemaforo FECHADO",
                    "Sensor_1 statusSensor PRESENTE", "Sensor_2 statusSensor AUSENTE");
                clp.Inputs = 0;
                Clp.Steps(Id, "cap1", "Sensor_2 statusSensor PRESENTE");

                Assert.Equal(new[] { 0x11, 0x28, 0x39, 0x41, 0x00, 0x12, 0x28, 0x24, 0x00 }, clp.Sets);
            }
        }

        [Fact]
        public void UnknownDeviceOrCommandFailsAndNewAddressTakesEffectAtOnce()
        {
            using (var first = new CapitalClp(Modules.FreePort(), 0))
            using (var second = new CapitalClp(Modules.FreePort(), 0))
            {
                Clp.SetConfig(Id, "cap2", first.Port);
                Clp.Execute(Id, "cap2", "Cancela2", "abrirCancela");
                Clp.SetConfig(Id, "cap2", second.Port);
                Clp.Execute(Id, "cap2", "Cancela3", "abrirCancela");
                Assert.Equal(new[] { 0x28 }, first.Sets);
                Assert.Equal(new[] { 0x39 }, second.Sets);

                Assert.NotNull(Clp.Execute(Id, "cap2", "Cancela9", "abrirCancela").Error);
                Assert.Contains("Ação não disponível", Clp.Execute(Id, "cap2", "Cancela1", "GetStatus").Error);
            }
        }
    }
}
