/*
 * Handles SET_CONFIG by parsing the request bytes into the device's settings, storing them under
 * the module id and device name, and returning an OK status.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.UHFSerialReader
{
    [EVDERIXActionAttribute(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var device = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data, true);

            device.setConfig(data);

            // The raw bytes are saved even when empty, although setConfig keeps the old settings
            // in that case.
            ConfigTools.SaveConfig(new ModuleId().getId(), device.DeviceName, data);

            return XMLTools.createSuccessResponse(new Dictionary<string, string> { { "status", "OK" } }); 
        }

    }

}
