/*
 * Handles GET_CONFIG by getting the HttpWorker for the request and returning its getConfig
 * response as is, so HttpWorker alone decides the XML shape.
 */
using Lorrara.EVDERIX.Lib;


namespace Lorrara.EVDERIX.Camera.DirectShow
{
    [EVDERIXActionAttribute(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<HttpWorker> factory = new EVDERIXDeviceFactory<HttpWorker>();
            HttpWorker device = factory.getDevice(instanceController, data, false);

            return device.getConfig();
        }
    }
}
