 /*
  * Handles the EXECUTE request: reads config_id, device_id and action from the XML payload, gets
  * the bus instance, runs the named command on that device and returns its dictionary as a success
  * response.
  */
 using Lorrara.EVDERIX.Clp.NSEIPnet;
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.NSEIPnet
{
    [EVDERIXAction(name = "EXECUTE")]
    public class ActionExecute : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var d = new EVDERIXDeviceFactory<ModbusNseIpnet>();
            var configId = XMLTools.extractStringParam(data, "config_id");
            var modbus = d.getDevice(instanceController, configId, false);
            var deviceId = XMLTools.extractStringParam(data, "device_id");
            var action = XMLTools.extractStringParam(data, "action");

            // Passes an empty dictionary, so execute invokes the command with no arguments.
            return XMLTools.createSuccessResponse(modbus.execute(deviceId, action, new Dictionary<string, string>()));
        }
    }
}
