/*
 * Handles the GET_CONFIG action by resolving the IpReader for the request data and returning its
 * configuration as a success response.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.ToledoPcLink7
{
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            IpReader device = new EVDERIXDeviceFactory<IpReader>().getDevice(instanceController, data);
            return device.getConfig();
        }
    }
}
