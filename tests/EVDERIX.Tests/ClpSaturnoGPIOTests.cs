/*
 * Runs the Saturno GPIO module against a Modbus server where Sensor_N reads coil N. It checks that
 * the inverter_sinal_sensor setting flips the reading and that the value 2 is refused.
 */
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class ClpSaturnoGPIOTests
    {
        private const string Id = "{92A9A448-64A6-4586-BF07-757C496A3F53}";

        public ClpSaturnoGPIOTests()
        {
            Modules.Load("Lorrara.EVDERIX.Clp.SaturnoGPIO.dll");
        }

        [Fact]
        public void SensorsReadTheCoilsAndTheSignalCanBeInverted()
        {
            using (var gpio = new ModbusServer("co:0=1,0,1,0,0,1"))
            {
                Assert.Equal("OK", Clp.SetConfig(Id, "gpio1", gpio.Port, "inverter_sinal_sensor", "0")["status"]);
                var config = Modules.Execute(Id, "GET_CONFIG", "config_id", "gpio1");
                Assert.Equal(new[] { gpio.Port.ToString(), "0" }, new[] { config["porta"], config["inverter_sinal_sensor"] });
                Assert.Equal("CLP", Modules.Execute(Id, "GET_INFO")["deviceType"]);

                // With no inversion, a coil holding 1 reads PRESENTE: coils 0, 2 and 5 here.
                Clp.Steps(Id, "gpio1", "Sensor_0 statusSensor PRESENTE", "Sensor_1 statusSensor AUSENTE", "Sensor_2 statusSensor PRESENTE",
                    "Sensor_3 statusSensor AUSENTE", "Sensor_4 statusSensor AUSENTE", "Sensor_5 statusSensor PRESENTE");
                Clp.SetConfig(Id, "gpio1", gpio.Port, "inverter_sinal_sensor", "1");
                // Inverted, coil 0 (holding 1) reads AUSENTE and coil 1 (holding 0) reads
                // PRESENTE.
                Clp.Steps(Id, "gpio1", "Sensor_0 statusSensor AUSENTE", "Sensor_1 statusSensor PRESENTE");

                // A value of 2 makes SET_CONFIG fail with a message naming the setting.
                Assert.Contains("inverter sinal sensor", Clp.SetConfig(Id, "gpio1", gpio.Port, "inverter_sinal_sensor", "2").Error);
                Assert.NotNull(Clp.Execute(Id, "gpio1", "Sensor_0", "GetStatus").Error);
            }
        }
    }
}
