/*
 * Maps bit 1 of the controller's sensor byte to a device named Sensor_1, which
 * ModbusSaturnoGPIO.init registers under that name.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.SaturnoGPIO.Dispositivos
{
    [EVDERIXDeviceTypeAttribute(DeviceType = "SENSOR")]
    public class Sensor1 : SensorSaturnoGPIO
    {
        public override string GetDeviceName()
        {
            return "Sensor_1";
        }

        public override int GetPosicao()
        {
            return 1;
        }
    }
}
