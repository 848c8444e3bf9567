/*
 * Handles the SET_CONFIG action: it obtains the IpReader device and applies the request's ip, port
 * and idle time to it. It then saves the raw request under this module's id and the device name,
 * and answers with status OK.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Balanca.Toledo8540Remota
{
    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var device = new EVDERIXDeviceFactory<IpReader>().getDevice(instanceController, data, true);
            device.setConfig(data);

            ConfigTools.SaveConfig(new ModuleId().getId(), device.DeviceName, data);

            return XMLTools.createSuccessResponse(
                                new Dictionary<string, string>() { { "status", "OK" } }
                            );
        }
    }
}
