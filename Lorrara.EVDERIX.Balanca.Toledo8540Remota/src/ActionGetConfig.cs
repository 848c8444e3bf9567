/*
 * Handles the GET_CONFIG action by obtaining the IpReader device for the request and returning its
 * current connection settings as a response.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Balanca.Toledo8540Remota
{
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var device = new EVDERIXDeviceFactory<IpReader>().getDevice(instanceController, data, false);
            return device.getConfig();
        }
    }
}
