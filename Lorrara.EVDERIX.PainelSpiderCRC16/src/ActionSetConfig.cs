/*
 * Handles SET_CONFIG: for a usable device_id, it applies the request data to the IpReader device,
 * saves the same data under this module's id and that device id, and answers OK.
 */
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.PainelSpiderCRC16
{
    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            string deviceid = XMLTools.extractStringParam(data, "device_id");
            // An empty id and the id LORRARA are skipped, yet the response still reports OK.
            if (!String.IsNullOrEmpty(deviceid) && !deviceid.Equals("LORRARA"))
            {
                // Unlike the read-only actions, this passes true to getDevice; setConfig replaces
                // the device's whole Config from the request.
                new EVDERIXDeviceFactory<IpReader>().getDevice(instanceController, data, true)
                                            .setConfig(data);
                // Saving comes after setConfig, so if parsing throws, nothing is saved.
                ConfigTools.SaveConfig(new ModuleID().getId(), deviceid, data);

            }
           

            Dictionary<string, string> result = new Dictionary<string, string>();
            result["status"] = "OK";
            return XMLTools.createSuccessResponse(result, null);
        }

    }
}
