/*
 * Handles SET_CONFIG. It gets the ModbusIPComm5 for config_id from the factory, passing the extra
 * true argument only here, and applies the request bytes to its Config. It then saves the same raw
 * bytes under the module id and the device's name, and replies with status OK.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.Comm5
{
    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var factory = new EVDERIXDeviceFactory<ModbusIPComm5>();

            var configId = XMLTools.extractStringParam(data, "config_id");
            var modbusIPComm5 = factory.getDevice(instanceController, configId, true);
            modbusIPComm5.setConfig(data);
            ConfigTools.SaveConfig(new ModuleID().getId(), modbusIPComm5.DeviceName, data);
            var parms = new Dictionary<string, string>();
            parms["status"] = "OK";
            return XMLTools.createSuccessResponse(parms);
        }
    }
}
