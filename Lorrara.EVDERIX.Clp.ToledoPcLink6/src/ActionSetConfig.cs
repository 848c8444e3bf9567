/*
 * Handles SET_CONFIG: resolves the ModbusPcLink6 instance for config_id, applies the request's ip,
 * porta and versaoPcLink to it, saves the raw request under the module id and device name, and
 * answers with status OK.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink6
{
    [EVDERIXActionAttribute(name="SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<ModbusPcLink6> deviceFactory = new EVDERIXDeviceFactory<ModbusPcLink6>();
			String configId = XMLTools.extractStringParam(data, "config_id");
			// Unlike the other actions, the factory is called with true here.
			ModbusPcLink6 device = deviceFactory.getDevice(instanceController, configId, true);
            device.setConfig(data);
            device.setConfig(data);
            ConfigTools.SaveConfig(new ModuleId().getId(), device.DeviceName, data);

            Dictionary<String, String> result = new Dictionary<String, String>();
            result["status"] = "OK";

            return XMLTools.createSuccessResponse(result);
        }
    }
}
