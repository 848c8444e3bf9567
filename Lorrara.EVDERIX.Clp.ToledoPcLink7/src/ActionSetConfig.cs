/*
 * Handles SET_CONFIG: it resolves the instance for config_id, the only call here that passes true
 * as the third argument, applies the request to it, then persists the raw request bytes.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink7
{
    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var factory = new EVDERIXDeviceFactory<ModbusPcLink7>();
            var configId = XMLTools.extractStringParam(data, "config_id");
            var mcaModBus = factory.getDevice(instanceController, configId, true);
            mcaModBus.setConfig(data);

            // Saving comes after setConfig, so a request that makes setConfig throw is never
            // stored.
            ConfigTools.SaveConfig(new ModuleId().getId(), mcaModBus.DeviceName, data);

            return XMLTools.createSuccessResponse(new Dictionary<string, string> { { "status", "OK" } });
        }
    }
}
