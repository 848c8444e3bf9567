/*
 * Handles GET_CONFIG by resolving the HttpWorker for the request and returning its getConfig
 * response unchanged, user name and password included.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Camera.GenericIP
{
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            HttpWorker instance = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data);
            return instance.getConfig();
        }
    }
}
