/*
 * Handles the EXECUTE action by reading config_id, device_id and action from the request, looking
 * up the ModbusPcLink6 instance for that config and running the named command on one of its child
 * devices.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink6
{
    [EVDERIXActionAttribute(name="EXECUTE")]
    public class ActionExecute : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var deviceFactory = new EVDERIXDeviceFactory<ModbusPcLink6>();
            string configId = XMLTools.extractStringParam(data, "config_id");
            var device = deviceFactory.getDevice(instanceController, configId, false);

            string deviceId = XMLTools.extractStringParam(data, "device_id");
            string action = XMLTools.extractStringParam(data, "action");
            
            // The parameter dictionary is empty, so the command is invoked with no arguments.
            IDictionary<String, String> result = device.execute(deviceId, action, new Dictionary<string, string>());

            return XMLTools.createSuccessResponse(result);
        }
    }
}
