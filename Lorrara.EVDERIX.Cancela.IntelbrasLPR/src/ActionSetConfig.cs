/*
 * Serves SET_CONFIG: it applies the request bytes to a worker, stores them under this module's id
 * and the worker's DeviceName, then replies with status OK.
 */
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Cancela.IntelbrasLPR
{
    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<HttpWorker> deviceFactory = new EVDERIXDeviceFactory<HttpWorker>();

            // Unlike the other actions, this passes true as the third argument to getDevice.
            HttpWorker dev = deviceFactory.getDevice(instanceController, data, true);

            dev.setConfig(data);

            // Saving runs only after setConfig returns, so if setConfig throws, SaveConfig is
            // never called.
            ConfigTools.SaveConfig(new ModuleID().getId(), dev.DeviceName, data);

            Dictionary<String, String> retorno = new Dictionary<String, String>();
            retorno["status"] = "OK";

            return XMLTools.createSuccessResponse(retorno);
        }
    }
}
