/*
 * Handles the GET_CONFIG action: obtains the HttpWorker device for the request through the factory
 * and returns that device's configuration response unchanged.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.WelteTraRF1000
{
    [EVDERIXActionAttribute(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var welteTraRF1000Module = new EVDERIXDeviceFactory<HttpWorker>()
                .getDevice(instanceController, data, false);

            return welteTraRF1000Module.getConfig();
        }
    }
}
