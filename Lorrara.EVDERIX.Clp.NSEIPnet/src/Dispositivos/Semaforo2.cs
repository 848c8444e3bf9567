/*
 * Traffic-light device registered as "Semaforo2", using positions 3 for green and 4 for red; its
 * name must differ from Semaforo1's because init keys devices by name.
 */
using Lorrara.EVDERIX.Clp.NSEIPnet;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.NSEIPnet.Dispositivos
{
    [EVDERIXDeviceType(DeviceType = "SEMAFORO")]
    public class Semaforo2 : SemaforoNseIpnet
    {
        public override string GetDeviceName()
        {
            return "Semaforo2";
        }

        public override int GetPosicaoVerde()
        {
            return 3;
        }

        public override int GetPosicaoVermelho()
        {
            return 4;
        }
    }
}
