/*
 * Semaforo1 binds the base Semaforo commands to the relay in config.ReleSemaforo1, which is 5 by
 * default. Abrir sends value 1, Fechar sends 0, and GetStatus reads that relay's status field.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.DigitaqWebserver2.Dispositivos
{
    [EVDERIXDeviceType(DeviceType = "SEMAFORO")]
    public class Semaforo1 : SemaforoImpl
    {
        public override void Abrir()
        {
            ModbusIP.AcionaSemaforo(ModbusIP.config.ReleSemaforo1, true);
        }

        public override void Fechar()
        {
            ModbusIP.AcionaSemaforo(ModbusIP.config.ReleSemaforo1, false);
        }

        public override SemaforoImpl.StatusSemaforo GetStatus()
        {
            return ModbusIP.StatusSemaforo(ModbusIP.config.ReleSemaforo1);
        }
    }
}
