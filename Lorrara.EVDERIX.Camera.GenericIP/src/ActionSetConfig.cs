/*
 * Handles SET_CONFIG. It resolves the HttpWorker, passing true to the factory, and applies the
 * request parameters to it. It then saves the raw request bytes under the module id and device
 * name and answers with status OK.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Camera.GenericIP
{
    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            HttpWorker instance = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data, true);
            instance.setConfig(data);
            ConfigTools.SaveConfig(new ModuleID().getId(), instance.DeviceName, data);
            Dictionary<string, string> retorno = new Dictionary<string, string>();
            retorno["status"] = "OK";
            return XMLTools.createSuccessResponse(retorno);
        }
    }
}
