/*
 * Handles the GET_CONFIG action by getting a SmartWorker from the device factory and returning
 * that device's configuration response.
 */
using Lorrara.EVDERIX.Lib;
using Lorrara.EVDERIX;

namespace Lorrara.EVDERIX.OCR.CalteLixLib
{
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            return new EVDERIXDeviceFactory<SmartWorker>().getDevice(instanceController, data, false).getConfig();
        }
    }
}
