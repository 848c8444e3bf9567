/*
 * Handles SET_CONFIG. It applies the address and port from the request to the gateway, saves the
 * raw request, and answers status OK.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.Dorlevo.Comm5
{
    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var evderixDeviceFactory = new EVDERIXDeviceFactory<ModbusIPComm5>();
            var configId = XMLTools.extractStringParam(data, "config_id");
            ModbusIPComm5 gateway = evderixDeviceFactory.getDevice(instanceController, configId, true);
            gateway.setConfig(data);
            // The new address takes effect at the next command, because each command opens a fresh
            // socket after the previous one ended by disconnecting.
            ConfigTools.SaveConfig(new ModuleID().getId(), gateway.DeviceName, data);
            return XMLTools.createSuccessResponse(new Dictionary<string, string> { { "status", "OK" } }, null);
        }
    }
}
