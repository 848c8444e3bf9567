/*
 * Applies a new IP and port to the driver found by config_id, then saves the same raw request
 * under the module id and the driver's name, and answers status OK.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.Saturno
{
    [EVDERIXActionAttribute(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<ModbusIPSaturno> factory = new EVDERIXDeviceFactory<ModbusIPSaturno>();
            string deviceConfigId = XMLTools.extractStringParam(data, "config_id");
            ModbusIPSaturno driver = factory.getDevice(instanceController, deviceConfigId, true);
            // Setting the driver first means a request that makes setConfig throw is never saved.
            driver.setConfig(data);
            ConfigTools.SaveConfig(new ModuleID().getId(), driver.DeviceName, data);
            return XMLTools.createSuccessResponse(new Dictionary<string, string>() { { "status", "OK" } });
        }
    }
}
