/*
 * Handles SET_CONFIG in two steps. It applies the request's settings to the IpReader, which
 * reconnects with them, then stores the same raw bytes under this module's id and the device name.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.Telnet
{
    [EVDERIXActionAttribute(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var device = new EVDERIXDeviceFactory<IpReader>().getDevice(instanceController, data, true);
            device.setConfig(data);
            // Saving happens only after setConfig returns, so settings whose reconnect throws are
            // never stored.
            ConfigTools.SaveConfig(new ModuleId().getId(), device.DeviceName, data);
            return XMLTools.createSuccessResponse(new Dictionary<string, string>
            {
                {"status", "OK"}
            });
        }
    }
}
