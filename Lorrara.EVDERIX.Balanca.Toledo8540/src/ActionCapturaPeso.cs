/*
 * Exposes the scale module's four named actions: CAPTURAR_PESO, GET_CONFIG, SET_CONFIG and
 * GET_INFO. Each one answers with an XML byte response. The three device actions get an HttpWorker
 * from EVDERIXDeviceFactory, built from the controller and request data, and then hand off to it.
 * Capture reads the weight, get returns the current IP, and set applies the request and saves it.
 * GET_INFO uses neither the device nor the data and reports only the ModuleID constants.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Balanca.Toledo8540
{
    #region HTTP

    [EVDERIXActionAttribute(name = "CAPTURAR_PESO")]
    public class ActionCapturaPeso : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<HttpWorker> factory = new EVDERIXDeviceFactory<HttpWorker>();
            HttpWorker device = factory.getDevice(instanceController, data, false);

            IDictionary<string, string> result = new Dictionary<string, string>();
            device.CapturaPeso(result);
            // A missing peso key becomes an error response. When the key is present, both peso and
            // estado are returned to the caller.
            if (!result.ContainsKey("peso"))
            {
                return XMLTools.createErrorResponse("Não foi possível capturar o peso.");
            }

            return XMLTools.createSuccessResponse(result);
        }
    }

    [EVDERIXActionAttribute(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<HttpWorker> factory = new EVDERIXDeviceFactory<HttpWorker>();
            HttpWorker device = factory.getDevice(instanceController, data, false);
            return device.getConfig();
        }
    }

    [EVDERIXActionAttribute(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<HttpWorker> factory = new EVDERIXDeviceFactory<HttpWorker>();
            HttpWorker device = factory.getDevice(instanceController, data, true);

            // The device is updated first. The same raw request bytes are then saved, keyed by the
            // module id and this device's name.
            device.setConfig(data);

            //Salvando configuração
            ConfigTools.SaveConfig(new ModuleID().getId(), device.DeviceName, data);

            IDictionary<string, string> hashRetorno = new Dictionary<string, string>();
            hashRetorno["status"] = "OK";
            return XMLTools.createSuccessResponse(hashRetorno);
        }
    }

    [EVDERIXActionAttribute(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            // The values come from ModuleID's fixed strings, so every call gets the same reply.
            IDictionary<string, string> hash = new Dictionary<string, string>();
            ModuleID moduleId = new ModuleID();
            hash["id"] = moduleId.getId();
            hash["nome"] = moduleId.getNome();
            hash["deviceType"] = moduleId.getDeviceType();
            return XMLTools.createSuccessResponse(hash);
        }
    }

    #endregion
}
