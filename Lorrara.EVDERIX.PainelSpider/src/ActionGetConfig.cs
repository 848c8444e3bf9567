/*
 * Handles the GET_CONFIG action by obtaining the IpReader device from the factory and returning
 * its current settings as a response.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.PainelSpider
{
    [EVDERIXActionAttribute(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            return new EVDERIXDeviceFactory<IpReader>().getDevice(instanceController, data, false).getConfig();
        }
    }
}
