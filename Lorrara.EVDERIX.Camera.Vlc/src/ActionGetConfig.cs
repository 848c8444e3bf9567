/*
 * Handles GET_CONFIG by getting the device's HttpWorker through the factory, with false as the
 * third argument as in the capture action, and returning its serialized configuration.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Camera.Vlc
{
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        #region IHRFAction Members

        public byte[] execute(IHRFDeviceController instanceController,byte[] data)
        {
            EVDERIXDeviceFactory<HttpWorker> factory = new EVDERIXDeviceFactory<HttpWorker>();

            HttpWorker worker = factory.getDevice(instanceController,data, false);
            
            return worker.getConfig();
        }

        #endregion
    }
}
