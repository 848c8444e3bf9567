/*
 * Handles SET_CONFIG by resolving the device and applying the new configuration bytes to it. The
 * same bytes are persisted under the module id and device name only if applying them did not
 * throw.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.OCR.IntelbrasLPR
{
    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var factory = new EVDERIXDeviceFactory<SmartWorker>();
            var dev = factory.getDevice(instanceController, data, true);
            dev.setConfig(data);
            ConfigTools.SaveConfig(new ModuleId().getId(), dev.DeviceName, data);
            return XMLTools.createSuccessResponse(new Dictionary<string, string>() { { "status", "OK" } }, null);
        }
    }
}
