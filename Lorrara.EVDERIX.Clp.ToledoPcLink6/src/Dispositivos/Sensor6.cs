/*
 * Sensor device registered as Sensor6, reporting the input bit at position 6 (mask 64).
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink6.Dispositivos
{
	[EVDERIXDeviceTypeAttribute(DeviceType="SENSOR")]
	public class Sensor6 : SensorImpl
	{
	    public override int GetPosition()
		{
			return 6;
		}

	    public override string GetDeviceName()
		{
			return "Sensor6";
		}
	}
}
