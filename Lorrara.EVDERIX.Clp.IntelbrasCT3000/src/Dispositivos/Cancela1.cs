/*
 * Barrier bound to door 1. Open, close and status go through the shared controller, which
 * addresses the device channel as door minus one, here channel 0.
 */
using NetSDKCS;

namespace Lorrara.EVDERIX.Clp.IntelbrasCT3000.Dispositivos
{
    [EVDERIXDeviceType(DeviceType = "CANCELA")]
    public class Cancela1 : CancelaImpl
    {
        /// <summary>
        /// Door 1
        /// </summary>
        private const int DOOR = 1;

        public override void Abrir()
        {
            ModbusIP.AcionaCancela(DOOR, EM_CtrlType.ACCESS_OPEN);
        }

        public override void Fechar()
        {
            ModbusIP.AcionaCancela(DOOR, EM_CtrlType.ACCESS_CLOSE);
        }

        public override StatusCancela GetStatus()
        {
            return ModbusIP.StatusCancela(DOOR);
        }
    }
}
