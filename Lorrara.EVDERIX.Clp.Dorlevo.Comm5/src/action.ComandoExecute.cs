/*
 * Handles the EXECUTE action. It finds the gateway by config_id, runs the command named by action
 * on the device named by device_id, and wraps the returned dictionary in a success response.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.Dorlevo.Comm5
{
    [EVDERIXAction(name = "EXECUTE")]
    public class ActionExecute : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var evderixDeviceFactory = new EVDERIXDeviceFactory<ModbusIPComm5>();
            var configId = XMLTools.extractStringParam(data, "config_id");
            var gateway = evderixDeviceFactory.getDevice(instanceController, configId, false);
            var deviceId = XMLTools.extractStringParam(data, "device_id");
            var action = XMLTools.extractStringParam(data, "action");

            // No parameters from the request are forwarded; the empty dictionary makes execute
            // invoke the command with no arguments.
            var result = gateway.execute(deviceId, action, new Dictionary<string, string>());
            return XMLTools.createSuccessResponse(result, null);
        }
    }
}
