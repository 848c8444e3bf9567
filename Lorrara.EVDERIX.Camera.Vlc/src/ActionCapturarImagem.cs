/*
 * Handles the CAPTURAR_IMAGEM action. It gets the device's HttpWorker from the factory, forwards
 * an optional tamanhoOriginal parameter and runs a capture. It returns the filled dictionary as a
 * success response, or an error response when no image came back.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Camera.Vlc
{
    [EVDERIXAction(name = "CAPTURAR_IMAGEM")]
    public class ActionCapturarImagem : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController,byte[] data)
        {
            EVDERIXDeviceFactory<HttpWorker> factory = new EVDERIXDeviceFactory<HttpWorker>();

            HttpWorker worker = factory.getDevice(instanceController,data, false);

            IDictionary<string, string> retorno  = new Dictionary<string, string>() ;
            string tamanhoOriginal = data.extractStringParam("tamanhoOriginal");
            if (tamanhoOriginal != null) retorno["tamanhoOriginal"] = tamanhoOriginal;

            worker.CapturaImagem(retorno);
            
            // CapturaImagem logs its failures instead of throwing, so a missing image key is the
            // only sign that the capture failed.
            if (!retorno.ContainsKey("image"))
            {
                return Lorrara.EVDERIX.Lib.XMLTools.createErrorResponse("Não foi possível capturar imagem.");
            }

            return Lorrara.EVDERIX.Lib.XMLTools.createSuccessResponse(retorno);
                
        }
    }
}
