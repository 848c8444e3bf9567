/*
 * Traffic-light device registered as "Semaforo1", whose green state is output position 1 and red
 * state is position 2 on the shared bus.
 */
using Lorrara.EVDERIX.Clp.NSEIPnet;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.NSEIPnet.Dispositivos
{
    [EVDERIXDeviceType(DeviceType = "SEMAFORO")]
    public class Semaforo1 : SemaforoNseIpnet
    {
        public override string GetDeviceName()
        {
            return "Semaforo1";
        }

        public override int GetPosicaoVerde()
        {
            return 1;
        }

        public override int GetPosicaoVermelho()
        {
            return 2;
        }
    }
}
