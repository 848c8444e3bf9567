/*
 * Semaforo7 binds the base Semaforo commands to config.ReleSemaforo7, which is unset by default.
 * While it is unset, Abrir and Fechar send nothing and GetStatus gives INDEFINIDO.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.DigitaqWebserver2.Dispositivos
{
    [EVDERIXDeviceType(DeviceType = "SEMAFORO")]
    public class Semaforo7 : SemaforoImpl
    {
        public override void Abrir()
        {
            ModbusIP.AcionaSemaforo(ModbusIP.config.ReleSemaforo7, true);
        }

        public override void Fechar()
        {            
            ModbusIP.AcionaSemaforo(ModbusIP.config.ReleSemaforo7, false);
        }

        public override SemaforoImpl.StatusSemaforo GetStatus()
        {
            return ModbusIP.StatusSemaforo(ModbusIP.config.ReleSemaforo7);
        }
    }
}
