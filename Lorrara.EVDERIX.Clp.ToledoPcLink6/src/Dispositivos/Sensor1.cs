/*
 * Sensor device registered as Sensor1, reporting the input bit at position 1 (mask 2).
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink6.Dispositivos
{
	[EVDERIXDeviceTypeAttribute(DeviceType="SENSOR")]
	public class Sensor1 : SensorImpl
	{
	    public override int GetPosition()
		{
			return 1;
		}

	    public override string GetDeviceName()
		{
			return "Sensor1";
		}
	}
}
