using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.PainelSaturno
{
    /// <summary>
    /// Handles SET_CONFIG: applies the ip and porta to the device and persists the request under
    /// this module's id.
    /// </summary>
    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        //Configura RHF_DEVICE
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            string device_id = XMLTools.extractStringParam(data, "device_id");

            // An empty device_id or the literal LORRARA skips both the device update and the
            // save, yet still answers OK.
            if (!string.IsNullOrEmpty(device_id) && !device_id.Equals("LORRARA"))
            {
                EVDERIXDeviceFactory< IpReader >  factory = new EVDERIXDeviceFactory<IpReader>();
                IHRFDevice device = factory.getDevice(instanceController, data, true);
                // The device is updated before saving, so a non-numeric porta throws in setConfig
                // and nothing is saved.
                device.setConfig(data);
                ConfigTools.SaveConfig(new ModuleID().getId(), device_id, data);
            }

            Dictionary<string, string> returnParams = new Dictionary<string, string> { { "status", "OK" } };

            return XMLTools.createSuccessResponse(returnParams, null);
        }
    }
}
