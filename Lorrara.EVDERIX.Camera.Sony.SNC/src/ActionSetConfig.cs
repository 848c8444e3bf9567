/*
 * Handles SET_CONFIG. The factory is called with true, where the read actions pass false. The
 * payload is applied to the worker and then saved raw under the module id and device name, and the
 * action answers status OK.
 */
using System.Collections.Generic;

using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Camera.Sony.SNC
{
    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<HttpWorker> deviceFactory = new EVDERIXDeviceFactory<HttpWorker>();
            HttpWorker worker = deviceFactory.getDevice(instanceController, data, true);

            worker.setConfig(data);

            ConfigTools.SaveConfig((new ModuleID()).getId(), worker.DeviceName, data);

            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary["status"] = "OK";
            return XMLTools.createSuccessResponse(dictionary, null);

        }
    }


}
