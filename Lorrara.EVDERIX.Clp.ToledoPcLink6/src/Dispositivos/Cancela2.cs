/*
 * Gate device registered by init as Cancela2: state read from input 6, pulses on output 1, opening
 * confirmed through input 1.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink6.Dispositivos
{
	[EVDERIXDeviceTypeAttribute(DeviceType="CANCELA")]
	public class Cancela2 : CancelaImpl
	{
	    public override int GetPosition()
		{
			return 6;
		}

	    public override int GetPositionSaida()
	    {
	        return 1;
	    }

	    public override string GetDeviceName()
		{
			return "Cancela2";
		}

	    public override int GetPositionSensor()
	    {
	        return 1;
	    }
	}
}
