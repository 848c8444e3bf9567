/*
 * Maps bit 5 of the controller's sensor byte to a device named Sensor_5, which
 * ModbusSaturnoGPIO.init registers under that name.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.SaturnoGPIO.Dispositivos
{
    [EVDERIXDeviceTypeAttribute(DeviceType = "SENSOR")]
    public class Sensor5 : SensorSaturnoGPIO
    {
        public override string GetDeviceName()
        {
            return "Sensor_5";
        }

        public override int GetPosicao()
        {
            return 5;
        }
    }
}
