/*
 * Gate device registered by init as Cancela1: state read from input 4, pulses on output 0, opening
 * confirmed through input 0.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink6.Dispositivos
{
	[EVDERIXDeviceTypeAttribute(DeviceType="CANCELA")]
	public class Cancela1 : CancelaImpl
	{
		public override int GetPosition()
		{
			return 4;
		}

	    public override int GetPositionSaida()
	    {
	        return 0;
	    }

	    public override string GetDeviceName()
		{
			return "Cancela1";
		}

	    public override int GetPositionSensor()
	    {
	        return 0;
	    }
	}
}
