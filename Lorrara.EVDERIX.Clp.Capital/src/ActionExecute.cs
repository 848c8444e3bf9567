/*
 * Handles the EXECUTE host action. It reads config_id, device_id and action from the request XML,
 * obtains the ModbusIpCapital for that config, runs the named command on the named device and
 * wraps the returned dictionary in a success response.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Capital
{
    [EVDERIXAction(name = "EXECUTE")]
    public class ActionExecute : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<ModbusIpCapital> factory = new EVDERIXDeviceFactory<ModbusIpCapital>();

            string configId = XMLTools.extractStringParam(data, "config_id");

            ModbusIpCapital device = factory.getDevice(instanceController, configId, false);

            string deviceId = XMLTools.extractStringParam(data, "device_id");
            string action = XMLTools.extractStringParam(data, "action");

            // Left empty, so ModbusIpCapital.execute invokes the command with no arguments.
            IDictionary<string, string> parameters = new Dictionary<string, string>();

            IDictionary<string, string> result = device.execute(deviceId, action, parameters);

            return XMLTools.createSuccessResponse(result, null);
        }
    }
}
