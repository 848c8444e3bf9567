/*
 * Defines the sensor registered as Sensor_2; besides the shared present reply, "#OPT008000" also
 * counts as present.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Capital
{
    [EVDERIXDeviceType(DeviceType = "SENSOR")]
    public class Sensor2 : CapitalSensor
    {
        public override string GetPresente()
        {
            return "#OPT008000";
        }

        public override string GetDeviceName()
        {
            return "Sensor_2";
        }
    }
}
