/*
 * Serves GET_CONFIG by building an HttpWorker with the false flag and returning the bytes from its
 * getConfig as they are, with no XMLTools wrapping.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Cancela.IntelbrasLPR
{
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {        
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<HttpWorker> deviceFactory = new EVDERIXDeviceFactory<HttpWorker>();

            HttpWorker dev = deviceFactory.getDevice(instanceController, data, false);

            return dev.getConfig();
        }
    }
}
