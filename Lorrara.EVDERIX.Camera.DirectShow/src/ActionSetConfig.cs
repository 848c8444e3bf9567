/*
 * Handles SET_CONFIG by applying the request data to the HttpWorker and storing the same raw data
 * through ConfigTools under the module id and device name. It then answers with status OK.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;


namespace Lorrara.EVDERIX.Camera.DirectShow
{
    [EVDERIXActionAttribute(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<HttpWorker> factory = new EVDERIXDeviceFactory<HttpWorker>();
            HttpWorker device = factory.getDevice(instanceController, data, true);

            // The device is updated before saving, so if setConfig throws, nothing is persisted.
            device.setConfig(data);
            ConfigTools.SaveConfig(new ModuleID().getId(), device.DeviceName, data);

            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary["status"] = "OK";
            return XMLTools.createSuccessResponse(dictionary);
        }
    }
}
