/*
 * Binds the sensor logic to input 4 and registers it under the name Sensor.
 */
namespace Lorrara.EVDERIX.Clp.Dorlevo.Comm5
{
    [EVDERIXDeviceType(DeviceType = "SENSOR")]
    public class Sensor : Comm5Sensor
    {
        public override int GetPosicao()
        {
            return 4;
        }

        public override string GetDeviceName()
        {
            return "Sensor";
        }
    }
}
