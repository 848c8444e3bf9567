/*
 * Applies the request's settings to the resolved IpReader, then saves the raw request data under
 * the module id and device name, and answers with status OK.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.ToledoPcLink7
{
    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            IpReader device = new EVDERIXDeviceFactory<IpReader>().getDevice(instanceController, data, true);

            device.setConfig(data);

            // The save runs only after setConfig returns, so an exception from setConfig skips it.
            ConfigTools.SaveConfig(new ModuleId().getId(), device.DeviceName, data);

            return XMLTools.createSuccessResponse(
                new System.Collections.Generic.Dictionary<string, string>() { { "status", "OK" } }
            );
        }
    }
}
