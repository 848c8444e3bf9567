/*
 * Two sensor devices, both tagged with device type SENSOR, that differ only in the fixed position
 * number and name they report through Comm5Sensor overrides.
 */
using System.Net.Sockets;

namespace Lorrara.EVDERIX.Clp.Comm5
{
    [EVDERIXDeviceType(DeviceType = "SENSOR")]
    public class Sensor : Comm5Sensor
    {
        public override int GetPosicao()
        {
            // Fixed value, distinct from Sensor2's 12.
            return 14;
        }

        public override string GetDeviceName()
        {
            return "Sensor1";
        }
    }

    [EVDERIXDeviceType(DeviceType = "SENSOR")]
    public class Sensor2 : Comm5Sensor
    {
        public override int GetPosicao()
        {
            return 12;
        }

        public override string GetDeviceName()
        {
            return "Sensor2";
        }
    }
}
