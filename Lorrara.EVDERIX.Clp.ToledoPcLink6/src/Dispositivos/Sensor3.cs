/*
 * Sensor device registered as Sensor3, reporting the input bit at position 3 (mask 8).
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink6.Dispositivos
{
	[EVDERIXDeviceTypeAttribute(DeviceType="SENSOR")]
	public class Sensor3 : SensorImpl
	{
	    public override int GetPosition()
		{
			return 3;
		}

	    public override string GetDeviceName()
		{
			return "Sensor3";
		}
	}
}
