/*
 * Handles the GET_CONFIG action by resolving the SmartWorker device for the request data and
 * returning that device's configuration bytes unchanged.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.OCR.IntelbrasLPR
{
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var factory = new EVDERIXDeviceFactory<SmartWorker>();
            var dev = factory.getDevice(instanceController, data, false);
            return dev.getConfig();
        }
    }

}
