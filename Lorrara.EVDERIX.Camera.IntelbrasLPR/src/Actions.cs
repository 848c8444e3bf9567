/*
 * Defines four actions, each tagged with a name, that take the device controller and raw request
 * bytes and return response bytes. The capture, get-config and set-config actions get an
 * HttpWorker from EVDERIXDeviceFactory using the controller and data. Capture then takes one
 * image, get-config returns the device configuration, and set-config applies the new configuration
 * and saves it. GET_INFO needs no device and reports only the module identity.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;
using Lorrara.EVDERIX.OCR.IntelbrasLPRBase;

namespace Lorrara.EVDERIX.Camera.IntelbrasLPR
{
    [EVDERIXAction(name = "CAPTURAR_IMAGEM")]
    public class ActionCapturarImagem : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<HttpWorker> _deviceFactory = new EVDERIXDeviceFactory<HttpWorker>();
            HttpWorker worker = _deviceFactory.getDevice(instanceController, data);

            IDictionary<string, string> dictionary = new Dictionary<string, string>();
            worker.CapturaImagem(dictionary);

            // Success depends only on whether the worker stored an "image" entry. A capture
            // timeout or an empty buffer leaves the dictionary empty and yields this error
            // response.
            if (!dictionary.ContainsKey("image"))
            {
                return XMLTools.createErrorResponse("Não foi possível capturar imagem.");
            }
            else
            {
                return XMLTools.createSuccessResponse(dictionary);

            }
        }
    }


    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<HttpWorker> _deviceFactory = new EVDERIXDeviceFactory<HttpWorker>();
            IHRFDevice _worker = _deviceFactory.getDevice(instanceController, data);
            return _worker.getConfig();
        }
    }


    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<HttpWorker> _deviceFactory = new EVDERIXDeviceFactory<HttpWorker>();
            HttpWorker _worker = _deviceFactory.getDevice(instanceController, data, true);

            // The worker is reconfigured before the same bytes are saved under the module id and
            // device name. If setConfig throws, nothing is saved and no response is built.
            _worker.setConfig(data);

            ConfigTools.SaveConfig(new ModuleID().getId(), _worker.DeviceName, data);

            Dictionary<string, string> resultado = new Dictionary<string, string>();
            // The reply carries only this fixed status and does not echo back the applied
            // configuration.
            resultado["status"] = "OK";
            return XMLTools.createSuccessResponse(resultado);
        }
    }

    
    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            // Every value comes from a new ModuleID, so the reply always holds that class's
            // constant strings.
            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            ModuleID moduleID = new ModuleID();
            dictionary["id"] = moduleID.getId();
            dictionary["nome"] = moduleID.getNome();
            dictionary["deviceType"] = moduleID.getDeviceType();

            return XMLTools.createSuccessResponse(dictionary);
        }
    }
}
