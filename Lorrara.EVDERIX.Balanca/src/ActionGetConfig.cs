/*
 * Returns the serial and parsing settings of the device named in the request, as serialised by the
 * device's own getConfig.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Balanca
{
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            return new EVDERIXDeviceFactory<SerialReader>().getDevice(instanceController, data, false).getConfig();
        }
    }
}
