/*
 * Handles GET_CONFIG. It reads config_id, fetches that ModbusIPComm5 through the factory, and
 * returns the bytes of getConfig, which are already a built success response.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Comm5
{
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var factory = new EVDERIXDeviceFactory<ModbusIPComm5>();

            var configId = XMLTools.extractStringParam(data, "config_id");
            var modbusIPComm5 = factory.getDevice(instanceController, configId);
            return modbusIPComm5.getConfig();
        }

    }
}
