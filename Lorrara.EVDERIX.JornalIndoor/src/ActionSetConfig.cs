/*
 * Handles SET_CONFIG. For a non-empty device id other than "LORRARA", it applies the request's
 * serial settings to the reader, which reopens the port, and then saves the raw request under the
 * module id and device name. The response is OK even when the device is skipped.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.JornalIndoor
{
    [EVDERIXActionAttribute(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {

            string deviceName = XMLTools.extractStringParam(data, "device_id");

            if (!string.IsNullOrEmpty(deviceName) && !deviceName.Equals("LORRARA"))
            {
                EVDERIXDeviceFactory<SerialReader> factory = new EVDERIXDeviceFactory<SerialReader>();
                SerialReader device = factory.getDevice(instanceController, data, true);

                device.setConfig(data);

                // Saving comes after setConfig, so an exception thrown while reopening the port
                // means nothing is saved.
                ConfigTools.SaveConfig((new ModuleID()).getId(), deviceName, data);
            }

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["status"] = "OK";

            return XMLTools.createSuccessResponse(dic);
        }
    }
}
