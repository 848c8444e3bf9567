/*
 * Handles SET_CONFIG: it applies the request to the ModbusIpCapital for config_id, passes the same
 * raw request to ConfigTools.SaveConfig under the module id and device name, and answers status
 * OK.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Capital
{
    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<ModbusIpCapital> factory = new EVDERIXDeviceFactory<ModbusIpCapital>();

            string configId = XMLTools.extractStringParam(data, "config_id");

            ModbusIpCapital device = factory.getDevice(instanceController, configId, true);

            // setConfig closes any open connection first, so the next command reconnects with the
            // new ip and porta; empty data leaves the settings unchanged.
            device.setConfig(data);

            ConfigTools.SaveConfig(new ModuleID().getId(), device.DeviceName, data);

            IDictionary<string, string> result = new Dictionary<string, string>();
            result["status"] = "OK";

            return XMLTools.createSuccessResponse(result, null);
        }
    }
}
