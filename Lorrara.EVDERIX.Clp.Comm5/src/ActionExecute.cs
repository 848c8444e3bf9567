/*
 * Handles the EXECUTE action. It reads config_id, device_id and action from the request, gets that
 * config's ModbusIPComm5 from the factory, and runs the named command on the named device.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using Lorrara.EVDERIX.Lib;
using static Lorrara.EVDERIX.Lib.Converters;
using static Lorrara.EVDERIX.Lib.ConfigTools;

namespace Lorrara.EVDERIX.Clp.Comm5
{
    [EVDERIXAction(name = "EXECUTE")]
    public class ActionExecute : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var factory = new EVDERIXDeviceFactory<ModbusIPComm5>();

            var configId = XMLTools.extractStringParam(data, "config_id");
            var modbusIPComm5 = factory.getDevice(instanceController, configId);

            var deviceId = XMLTools.extractStringParam(data, "device_id");
            var action = XMLTools.extractStringParam(data, "action");
            // The empty map makes execute invoke the command with no arguments. The command's
            // dictionary result becomes the success response.
            return XMLTools.createSuccessResponse(modbusIPComm5.execute(deviceId, action, new Dictionary<string, string>()));
        }
    }
}
