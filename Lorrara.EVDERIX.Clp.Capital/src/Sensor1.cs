/*
 * Defines the sensor registered as Sensor_1, adding one more reply that GetStatus accepts as
 * present.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Capital
{
    [EVDERIXDeviceType(DeviceType="SENSOR")]
    public class Sensor1 : CapitalSensor
    {
        public override string GetPresente()
        {
            return "#OPT002000";
        }

        public override string GetDeviceName()
        {
            return "Sensor_1";
        }
    }
}
