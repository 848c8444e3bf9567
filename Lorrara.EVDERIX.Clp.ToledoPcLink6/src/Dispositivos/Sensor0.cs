/*
 * Sensor device registered as Sensor0, reporting the input bit at position 0 (mask 1).
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink6.Dispositivos
{
	[EVDERIXDeviceTypeAttribute(DeviceType="SENSOR")]
	public class Sensor0 : SensorImpl
	{
	    public override int GetPosition()
		{
			return 0;
		}

	    public override string GetDeviceName()
		{
			return "Sensor0";
		}
	}
}
