/*
 * Runs one named command on a child device of the Saturno driver. It finds the driver by
 * config_id, calls Execute with device_id, action and an empty parameter map, and wraps the
 * returned map in a success response.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.Saturno
{
    [EVDERIXActionAttribute(name = "EXECUTE")]
    public class ActionExecute : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<ModbusIPSaturno> factory = new EVDERIXDeviceFactory<ModbusIPSaturno>();
            string deviceConfigId = XMLTools.extractStringParam(data, "config_id");
            ModbusIPSaturno driver = factory.getDevice(instanceController, deviceConfigId, false);

            string deviceId = XMLTools.extractStringParam(data, "device_id");
            string action = XMLTools.extractStringParam(data, "action");

            // The empty map makes Execute invoke the command with no arguments.
            IDictionary<string, string> prms = driver.Execute(deviceId, action, new Dictionary<string, string>());

            return XMLTools.createSuccessResponse(prms);
        }
    }
}
