/*
 * Handles the EXECUTE action. It resolves the controller for the request's config_id and runs the
 * named command on the named sub-device through the controller's reflection dispatcher. The
 * returned key/value pairs are wrapped in a success response.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.IntelbrasCT3000
{
    [EVDERIXAction(name = "EXECUTE")]
    public class ActionExecute : IHRFAction
    {

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<ModbusIPIntelbrasCT3000> lFactory = new EVDERIXDeviceFactory<ModbusIPIntelbrasCT3000>();

            string lConfigId = XMLTools.extractStringParam(data, "config_id");

            ModbusIPIntelbrasCT3000 lClassPtrPresetHouse = lFactory.getDevice(instanceController, lConfigId, false);

            string deviceId = XMLTools.extractStringParam(data, "device_id");

            string action = XMLTools.extractStringParam(data, "action");

            // Passing an empty dictionary makes the dispatcher call the command with no arguments,
            // which fits the parameterless command methods.
            Dictionary<string, string> lParams = lClassPtrPresetHouse.execute(deviceId, action, new Dictionary<string, string>());

            return XMLTools.createSuccessResponse(lParams);
        }
    }
}
