/*
 * Light 3 uses EndSemaforo3: opening writes 1, closing writes 0, and status reads that single
 * register. The command logic lives in SemaforoImpl.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.HI.DIO605.Dispositivos
{
	[EVDERIXDeviceType(DeviceType = "SEMAFORO")]
	public class Semaforo3 : SemaforoImpl
	{
		public override void Abrir()
		{
			_modbusIP.SetSingle(_modbusIP.Config.EndSemaforo3, 1);
		}

		public override void Fechar()
		{
			_modbusIP.SetSingle(_modbusIP.Config.EndSemaforo3, 0);
		}
		public override StatusSemaforo GetStatus()
		{
			return ParseStatusSemaforo(_modbusIP.Get(_modbusIP.Config.EndSemaforo3, 1));
		}
	}

}
