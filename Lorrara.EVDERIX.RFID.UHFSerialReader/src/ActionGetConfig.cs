/*
 * Handles the GET_CONFIG action by building the device from the controller and request bytes, then
 * returning that device's own configuration response.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.UHFSerialReader
{
    [EVDERIXActionAttribute(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var device = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data, false);

            return device.getConfig();
        }

    }

}
