/*
 * Handles SET_CONFIG: for a usable device_id it gets the device from the factory, applies the
 * request data to it, and then saves the same data under the module id and device id. Whenever it
 * returns, the reply is a success response with status OK, even when nothing was applied.
 */
namespace Lorrara.EVDERIX.PainelSpiderCapital
{
    using System.Collections.Generic;

    using Lib;

    [EVDERIXActionAttribute(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            string deviceId = XMLTools.extractStringParam(data, "device_id");

            // An empty device_id or the name "LORRARA" skips both applying and saving the
            // settings.
            if (!string.IsNullOrEmpty(deviceId) && !deviceId.Equals("LORRARA"))
            {
                var factory = new EVDERIXDeviceFactory<IpReader>();
                IpReader r = factory.getDevice(instanceController, data, true);
                r.setConfig(data);

                ConfigTools.SaveConfig(new ModuleID().getId(), deviceId, data);
            }

            var param = new Dictionary<string, string>();
            param["status"] = "OK";

            return XMLTools.createSuccessResponse(param, null);
        }


    }
}
