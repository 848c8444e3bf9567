/*
 * Gate 4 reads its state from the EndCancela4 register. It opens and closes either by writing that
 * register or, when LadOpenCancela4 or LadCloseCancela4 is set, by pulsing that coil.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.HI.DIO605.Dispositivos
{
	[EVDERIXDeviceType(DeviceType = "CANCELA")]
	public class Cancela4 : CancelaImpl
	{
		public override void Abrir()
		{
			// With no coil configured, opening writes 1 and closing writes 0. These match the
			// values ParseStatusCancela reads back as ABERTO and FECHADO.
			if (_modbusIP.Config.LadOpenCancela4 == null)
			{
				_modbusIP.SetSingle(_modbusIP.Config.EndCancela4, 1);
				return;
			}
			ManageCancelaLadder(_modbusIP.Config.LadOpenCancela4.Value, StatusCancela.ABERTO);

		}

		public override void Fechar()
		{
			if (_modbusIP.Config.LadCloseCancela4 == null)
			{
				_modbusIP.SetSingle(_modbusIP.Config.EndCancela4, 0);
				return;
			}
			ManageCancelaLadder(_modbusIP.Config.LadCloseCancela4.Value, StatusCancela.FECHADO);
		}

		public override StatusCancela GetStatus()
		{
			return ParseStatusCancela(_modbusIP.Get(_modbusIP.Config.EndCancela4, 1));
		}
	}
}
