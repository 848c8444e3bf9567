/*
 * Gate 1 reads its state from the EndCancela1 register. It opens and closes either by writing that
 * register or, when LadOpenCancela1 or LadCloseCancela1 is set, by pulsing that coil.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.HI.DIO605.Dispositivos
{
	[EVDERIXDeviceType(DeviceType = "CANCELA")]
	public class Cancela1 : CancelaImpl
	{
		public override void Abrir()
		{
			// With no coil configured, opening writes 1 and closing writes 0. These match the
			// values ParseStatusCancela reads back as ABERTO and FECHADO.
			if (_modbusIP.Config.LadOpenCancela1 == null)
			{
				_modbusIP.SetSingle(_modbusIP.Config.EndCancela1, 1);
				return;
			}
			ManageCancelaLadder(_modbusIP.Config.LadOpenCancela1.Value, StatusCancela.ABERTO);
		}

		public override void Fechar()
		{
			if (_modbusIP.Config.LadCloseCancela1 == null)
			{
				_modbusIP.SetSingle(_modbusIP.Config.EndCancela1, 0);
				return;
			}
			ManageCancelaLadder(_modbusIP.Config.LadCloseCancela1.Value, StatusCancela.FECHADO);
		}

		public override StatusCancela GetStatus()
		{
			return ParseStatusCancela(_modbusIP.Get(_modbusIP.Config.EndCancela1, 1));
		}
	}
}
