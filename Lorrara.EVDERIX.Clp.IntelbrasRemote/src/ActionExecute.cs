/*
 * Handles the EXECUTE action. It resolves the instance named by the request's config_id through
 * the device factory, with the flag false. It then passes the request's device_id and action to
 * that instance's execute method and wraps the returned dictionary in a success response.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    [EVDERIXAction(name = "EXECUTE")]
    public class ActionExecute : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<ModbusIPIntelbrasRemote> factory = new EVDERIXDeviceFactory<ModbusIPIntelbrasRemote>();
            String instanceName = XMLTools.extractStringParam(data, "config_id");
            ModbusIPIntelbrasRemote componenteModbusIP = factory.getDevice(instanceController, instanceName, false);

            string device_id = XMLTools.extractStringParam(data, "device_id");
            string action = XMLTools.extractStringParam(data, "action");
            
            // The parameter dictionary is always empty here, so request values other than
            // device_id and action are not forwarded.
            IDictionary<string, string> result = 
                componenteModbusIP.execute (device_id, action, new Dictionary<string, string>());
            return XMLTools.createSuccessResponse(result);
        }
    }
}
