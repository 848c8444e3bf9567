/*
 * Sensor device registered as Sensor5, reporting the input bit at position 5 (mask 32).
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink6.Dispositivos
{
	[EVDERIXDeviceTypeAttribute(DeviceType="SENSOR")]
	public class Sensor5 : SensorImpl
	{
	    public override int GetPosition()
		{
			return 5;
		}

	    public override string GetDeviceName()
		{
			return "Sensor5";
		}
	}
}
