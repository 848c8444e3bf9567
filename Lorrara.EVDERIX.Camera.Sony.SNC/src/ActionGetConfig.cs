/*
 * Handles GET_CONFIG by fetching the factory's HttpWorker for the caller's data and returning its
 * getConfig response as is.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Camera.Sony.SNC
{
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<HttpWorker> deviceFactory = new EVDERIXDeviceFactory<HttpWorker>();
            return deviceFactory.getDevice(instanceController, data, false).getConfig();

        }
    }
}
