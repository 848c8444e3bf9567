/*
 * Handles GET_CONFIG by asking the factory for the device tied to the request and returning that
 * device's current settings as a success response.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Pager.LRSN
{
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {

            var objFactory = new EVDERIXDeviceFactory<ModbusIP>();
            ModbusIP objDevice = objFactory.getDevice(instanceController, data, false);
            return objDevice.getConfig();
        }
    }
}
