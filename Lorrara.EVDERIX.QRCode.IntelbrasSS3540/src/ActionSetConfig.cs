using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.QRCode.IntelbrasSS3540
{
    /// <summary>
    /// Action SET_CONFIG
    /// </summary>
    [EVDERIXActionAttribute(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        /// <summary>
        /// Aplica e grava a configuração do dispositivo
        /// </summary>
        /// <param name="instanceController"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            string device_id = XMLTools.extractStringParam(data, "device_id");
            // The id "LORRARA" is never pushed to a device or saved. The reply is OK even when
            // nothing is applied.
            if (!string.IsNullOrEmpty(device_id) && !device_id.Equals("LORRARA"))
            {
                // The third argument is passed as true here, unlike the read-only actions.
                HttpWorker device = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data, true);
                device.setConfig(data);
                // The settings are saved only after setConfig returns. If the device call throws,
                // nothing is stored.
                ConfigTools.SaveConfig(new ModuleID().getId(), device_id, data);
            }
            return XMLTools.createSuccessResponse(new Dictionary<string, string>() { { "status", "OK" } }, null);
        }
    }
}
