/*
 * Handles the CAPTURAR_IMAGEM action. It resolves the HttpWorker for the request and passes an
 * optional tamanhoOriginal parameter to it through a shared dictionary. It answers with that
 * dictionary only when the worker wrote an "image" entry into it.
 */
using System.Collections.Generic;

using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Camera.GenericIP
{
    [EVDERIXAction(name = "CAPTURAR_IMAGEM")]
    public class ActionCapturarImagem : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            HttpWorker instance = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data);

            IDictionary<string, string> dictionary = new Dictionary<string, string>();
            string tamanhoOriginal = data.extractStringParam("tamanhoOriginal");
            if (tamanhoOriginal != null) dictionary["tamanhoOriginal"] = tamanhoOriginal;
                        
            instance.CapturaImagem(dictionary);

            // CapturaImagem catches and logs its own download and decoding failures, so a missing
            // "image" key is the only failure signal it gives here.
            if (!dictionary.ContainsKey("image"))
            {
                return XMLTools.createErrorResponse("Não foi possível capturar imagem.");
            }

            return XMLTools.createSuccessResponse(dictionary);
        }
    }
}
