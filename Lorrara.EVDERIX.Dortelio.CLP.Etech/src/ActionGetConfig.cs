/*
 * Handles the GET_CONFIG action by getting the HttpWorker for the request and returning the XML
 * reply that its getConfig builds.
 */
namespace Lorrara.EVDERIX.Dortelio.CLP.Etech
{
    using Lorrara.EVDERIX.Lib;

    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            HttpWorker wtc = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data);
            return wtc.getConfig();
        }
    }
}
