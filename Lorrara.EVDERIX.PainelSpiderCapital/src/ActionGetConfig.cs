/*
 * Handles GET_CONFIG by getting the request's device from the factory and returning that device's
 * own configuration response.
 */
namespace Lorrara.EVDERIX.PainelSpiderCapital
{
    using Lib;

    [EVDERIXActionAttribute(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            return new EVDERIXDeviceFactory<IpReader>().getDevice(instanceController, data, false).getConfig();
        }

    }
}
