/*
 * Handles the CAPTURAR_IMAGEM action. It gets an HttpWorker from the factory, lets it fill a
 * dictionary with the snapshot, and builds the XML response from that dictionary.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Camera.Sony.SNC
{
    [EVDERIXAction(name = "CAPTURAR_IMAGEM")]
    public class ActionCapturarImagem : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<HttpWorker> deviceFactory = new EVDERIXDeviceFactory<HttpWorker>();

            HttpWorker worker = deviceFactory.getDevice(instanceController, data, false);

            IDictionary<string, string> dictionary = new Dictionary<String, string>();

            worker.CapturaImagem(dictionary);
            // CapturaImagem catches its own exceptions, so a missing "image" key is the only sign
            // that the capture failed.
            if(!dictionary.ContainsKey("image"))
            {
                //Não foi possível capturar imagem
                return XMLTools.createErrorResponse("Não foi possível capturar imagem.");

            }
             
            return XMLTools.createSuccessResponse(dictionary, null);

        }
    }
}
