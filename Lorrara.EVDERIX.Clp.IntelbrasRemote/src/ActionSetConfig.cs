/*
 * Handles SET_CONFIG. It resolves the instance named by config_id, passing true where the other
 * actions pass false, applies the raw request bytes with setConfig, and then saves those same
 * bytes under the module id and the instance's DeviceName.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<ModbusIPIntelbrasRemote> factory = new EVDERIXDeviceFactory<ModbusIPIntelbrasRemote>();
            string instanceName = XMLTools.extractStringParam(data, "config_id");
            ModbusIPIntelbrasRemote componenteModbusIP = factory.getDevice(instanceController, instanceName, true);

            // setConfig runs before SaveConfig, so if it throws, nothing is saved and no OK status
            // is returned.
            componenteModbusIP.setConfig(data);
            ConfigTools.SaveConfig(new ModuleID().getId(), componenteModbusIP.DeviceName, data);
            return XMLTools.createSuccessResponse(new Dictionary<string, string>() { { "status", "OK" } });
        
        }
    }
}
