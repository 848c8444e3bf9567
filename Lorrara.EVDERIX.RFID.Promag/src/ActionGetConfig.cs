/*
 * Handles the GET_CONFIG action by getting the IpReader for the request from the device factory
 * and returning that reader's current settings as an XML success response.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.Promag
{
    [EVDERIX.EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        #region EVDERIXCore

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<IpReader> factory = new EVDERIXDeviceFactory<IpReader>();
            IpReader device = factory.getDevice(instanceController, data, false);

            return device.getConfig();
        }

        #endregion
    }
}
