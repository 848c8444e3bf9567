/*
 * Handles SET_CONFIG. It resolves the controller for config_id and applies the request's
 * parameters to its settings. It then saves the raw request under the module id and the
 * controller's device name, and answers with status OK.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.IntelbrasCT3000
{
    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {

            EVDERIXDeviceFactory<ModbusIPIntelbrasCT3000> lFactory = new EVDERIXDeviceFactory<ModbusIPIntelbrasCT3000>();

            string lConfigId = XMLTools.extractStringParam(data, "config_id");
            ModbusIPIntelbrasCT3000 lClassPtrCLP = lFactory.getDevice(instanceController, lConfigId, true);

            // Settings are applied before saving, so if parsing throws here nothing is persisted.
            lClassPtrCLP.setConfig(data);

            ModuleID lID = new ModuleID();

            ConfigTools.SaveConfig(lID.getId(), lClassPtrCLP.DeviceName, data);

            Dictionary<string, string> lParams = new Dictionary<string, string>();
            lParams.Add("status", "OK");

            return XMLTools.createSuccessResponse(lParams);
        }
    }


}
