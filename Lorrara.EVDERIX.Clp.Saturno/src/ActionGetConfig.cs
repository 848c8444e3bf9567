/*
 * Returns the IP and port of the driver found by config_id; getConfig already builds the success
 * response, so its bytes go back unchanged.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Saturno
{
    [EVDERIXActionAttribute(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<ModbusIPSaturno> factory = new EVDERIXDeviceFactory<ModbusIPSaturno>();
            string deviceConfigId = XMLTools.extractStringParam(data, "config_id");
            ModbusIPSaturno driver = factory.getDevice(instanceController, deviceConfigId, false);

            return driver.getConfig();
        }
    }
}
