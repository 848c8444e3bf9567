/*
 * Handles GET_CONFIG by finding the gateway by config_id and returning the device id, address and
 * port built by getConfig.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Dorlevo.Comm5
{
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var evderixDeviceFactory = new EVDERIXDeviceFactory<ModbusIPComm5>();
            var configId = XMLTools.extractStringParam(data, "config_id");
            ModbusIPComm5 gateway = evderixDeviceFactory.getDevice(instanceController, configId, false);
            return gateway.getConfig();
        }
    }
}
