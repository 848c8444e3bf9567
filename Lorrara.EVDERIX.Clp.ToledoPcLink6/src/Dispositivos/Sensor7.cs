/*
 * Sensor device registered as Sensor7, reporting position 7, the highest bit (mask 128) that
 * GetStatusInternal checks.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink6.Dispositivos
{
    [EVDERIXDeviceTypeAttribute(DeviceType = "SENSOR")]
    public class Sensor7 : SensorImpl
    {
        public override int GetPosition()
        {
            return 7;
        }

        public override string GetDeviceName()
        {
            return "Sensor7";
        }
    }
}
