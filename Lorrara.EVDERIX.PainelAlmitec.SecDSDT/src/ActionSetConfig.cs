namespace Lorrara.EVDERIX.PainelAlmitec.SecDSDT
{
    using System.Collections.Generic;
    using Lorrara.EVDERIX.Lib;

    /// <summary>
    /// Applies and persists the IP/port of a display; a missing device_id or the name LORRARA is
    /// skipped but still answered with OK.
    /// </summary>
    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {

            string deviceName = XMLTools.extractStringParam(data, "device_id");

            if (!string.IsNullOrEmpty(deviceName) && !deviceName.Equals("LORRARA"))
            {
                new EVDERIXDeviceFactory<IPReader>().getDevice(instanceController, data, true).setConfig(data);

                // Saved under the module id so the configuration is keyed per module and device
                // name.
                ConfigTools.SaveConfig((new ModuleID()).getId(), deviceName, data);
            }
            return XMLTools.createSuccessResponse(new Dictionary<string, string>() { { "status", "OK" } }, null);
        }
    }
}
