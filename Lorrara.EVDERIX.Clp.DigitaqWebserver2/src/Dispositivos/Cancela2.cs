/*
 * Cancela2 binds the base Cancela commands to the relay in config.ReleCancela2, which is 2 by
 * default. Abrir sends value 1, Fechar sends 0, and GetStatus reads that relay's status field.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.DigitaqWebserver2.Dispositivos
{
    [EVDERIXDeviceType(DeviceType = "CANCELA")]
    public class Cancela2 : CancelaImpl
    {
        public override void Abrir()
        {            
            ModbusIP.AcionaCancela(ModbusIP.config.ReleCancela2, true);
        }

        public override void Fechar()
        {            
            ModbusIP.AcionaCancela(ModbusIP.config.ReleCancela2, false);
        }

        public override CancelaImpl.StatusCancela GetStatus()
        {
            return ModbusIP.StatusCancela(ModbusIP.config.ReleCancela2);
        }
    }
}
