/*
 * Handles the SET_CONFIG action. It reads device_id from the request and, for an accepted id,
 * applies the payload to the IpReader obtained from the factory. It then stores the same payload
 * through ConfigTools, keyed by the module id and the device id. The reply is an OK status in
 * every case that does not throw.
 */
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.PainelSpider
{
    [EVDERIXActionAttribute(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            string deviceId = XMLTools.extractStringParam(data, "device_id");
            // The "LORRARA" id is skipped, and an empty id is skipped too, yet OK is still
            // returned.
            if (!string.IsNullOrEmpty(deviceId) && !deviceId.Equals("LORRARA"))
            {
                // The device is updated before the save, so a payload that makes setConfig throw,
                // such as a non-numeric porta, leaves nothing persisted.
                new EVDERIXDeviceFactory<IpReader>().getDevice(instanceController, data, true).setConfig(data);
                ConfigTools.SaveConfig(new ModuleID().getId(), deviceId, data);
            }
            Dictionary<string, string> parametros = new Dictionary<string, string>();
            parametros["status"] = "OK";
            return XMLTools.createSuccessResponse(parametros);
        }
    }
}
