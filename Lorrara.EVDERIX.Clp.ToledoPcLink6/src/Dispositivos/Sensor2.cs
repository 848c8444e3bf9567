/*
 * Sensor device registered as Sensor2, reporting the input bit at position 2 (mask 4).
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink6.Dispositivos
{
	[EVDERIXDeviceTypeAttribute(DeviceType="SENSOR")]
	public class Sensor2 : SensorImpl
	{
	    public override int GetPosition()
		{
			return 2;
		}

	    public override string GetDeviceName()
		{
			return "Sensor2";
		}
	}
}
