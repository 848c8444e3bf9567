/*
 * Sensor device registered as Sensor4, reporting the input bit at position 4 (mask 16).
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink6.Dispositivos
{
	[EVDERIXDeviceTypeAttribute(DeviceType="SENSOR")]
	public class Sensor4 : SensorImpl
	{
	    public override int GetPosition()
		{
			return 4;
		}

	    public override string GetDeviceName()
		{
			return "Sensor4";
		}
	}
}
