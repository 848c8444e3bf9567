/*
 * Cancela4 binds the base Cancela commands to the relay in config.ReleCancela4, which is 4 by
 * default. Abrir sends 1, Fechar sends 0, and GetStatus reads that relay's status field.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.DigitaqWebserver2.Dispositivos
{
    [EVDERIXDeviceType(DeviceType = "CANCELA")]
    public class Cancela4 : CancelaImpl
    {
        public override void Abrir()
        {
            ModbusIP.AcionaCancela(ModbusIP.config.ReleCancela4, true);
        }

        public override void Fechar()
        {
            ModbusIP.AcionaCancela(ModbusIP.config.ReleCancela4, false);
        }

        public override CancelaImpl.StatusCancela GetStatus()
        {
            return ModbusIP.StatusCancela(ModbusIP.config.ReleCancela4);
        }
    }
}
