/*
 * Handles GET_CONFIG by obtaining the IpReader for the request through the device factory and
 * returning its getConfig response, which carries device_id, ip and porta.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.PainelSaturno
{
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        /**
         * Recupera informações de configuração do dispositivo
         * 
         * */
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory< IpReader >  factory = new EVDERIXDeviceFactory<IpReader>();
            IHRFDevice device = factory.getDevice(instanceController, data, false);

            return device.getConfig();
        }
    }
}
