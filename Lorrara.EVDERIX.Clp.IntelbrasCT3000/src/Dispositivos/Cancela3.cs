/*
 * Barrier bound to door 3. Open, close and status go through the shared controller, which
 * addresses the device channel as door minus one, here channel 2.
 */
using NetSDKCS;

namespace Lorrara.EVDERIX.Clp.IntelbrasCT3000.Dispositivos
{
    [EVDERIXDeviceType(DeviceType = "CANCELA")]
    public class Cancela3 : CancelaImpl
    {
        /// <summary>
        /// Door 3
        /// </summary>
        private const int DOOR = 3;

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
