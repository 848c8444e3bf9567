/*
 * Handles SET_CONFIG by getting the SmartWorker with ignorarErrosComunicacao set to true and
 * passing it the request. It then saves the same raw bytes, keyed by this module's id and the
 * device name, and answers status OK.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;
using Lorrara.EVDERIX;

namespace Lorrara.EVDERIX.OCR.CalteLixLib
{
    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            SmartWorker obj = new EVDERIXDeviceFactory<SmartWorker>().getDevice(instanceController, data, ignorarErrosComunicacao:true);
            obj.setConfig(data);
            ConfigTools.SaveConfig(new ModuleId().getId(), obj.DeviceName, data);
            return XMLTools.createSuccessResponse(new Dictionary<string, string>() { { "status", "OK" } });
        }
    }
}
