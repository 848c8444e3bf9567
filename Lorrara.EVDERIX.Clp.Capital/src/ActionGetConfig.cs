/*
 * Handles GET_CONFIG by fetching the ModbusIpCapital for config_id and returning its getConfig
 * reply, which is already a complete success response carrying device_id, ip and porta.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Capital
{
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<ModbusIpCapital> factory = new EVDERIXDeviceFactory<ModbusIpCapital>();

            string configId = XMLTools.extractStringParam(data, "config_id");

            ModbusIpCapital device = factory.getDevice(instanceController, configId, false);

            return device.getConfig();
        }
    }
}
