/*
 * Handles the GET_CONFIG action by getting the serial reader for the request from the device
 * factory and returning that reader's configuration response as it is.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.JornalIndoor
{
    [EVDERIXActionAttribute(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {

            EVDERIXDeviceFactory<SerialReader> factory = new EVDERIXDeviceFactory<SerialReader>();
            SerialReader device = factory.getDevice(instanceController, data, false);

            return device.getConfig();
        }


    }
}
