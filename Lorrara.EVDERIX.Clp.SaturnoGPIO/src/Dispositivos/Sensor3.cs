/*
 * Maps bit 3 of the controller's sensor byte to a device named Sensor_3, which
 * ModbusSaturnoGPIO.init registers under that name.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.SaturnoGPIO.Dispositivos
{
    [EVDERIXDeviceTypeAttribute(DeviceType = "SENSOR")]
    public class Sensor3 : SensorSaturnoGPIO
    {
        public override string GetDeviceName()
        {
            return "Sensor_3";
        }

        public override int GetPosicao()
        {
            return 3;
        }
    }
}
