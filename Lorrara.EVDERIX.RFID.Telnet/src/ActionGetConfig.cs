/*
 * Handles the GET_CONFIG action. It gets the IpReader for the request data from the factory and
 * returns that reader's current settings as a success response.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.Telnet
{
    [EVDERIXActionAttribute(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var device = new EVDERIXDeviceFactory<IpReader>().getDevice(instanceController, data);
            return device.getConfig();
        }
    }
}
