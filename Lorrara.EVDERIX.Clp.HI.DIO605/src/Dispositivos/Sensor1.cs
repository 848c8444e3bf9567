/*
 * Reads the value at the configured EndSensor1 address and maps it to a StatusSensor.
 */
namespace Lorrara.EVDERIX.Clp.HI.DIO605.Dispositivos
{
	[EVDERIXDeviceType(DeviceType = "SENSOR")]
	public class Sensor1 : SensorImpl
	{
		public override StatusSensor GetStatus()
		{
			return ParseStatusSensor(_modbusIp.Get(_modbusIp.Config.EndSensor1, 1));
		}
	}
}
