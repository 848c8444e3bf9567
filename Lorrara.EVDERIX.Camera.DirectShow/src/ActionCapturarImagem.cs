/*
 * Handles the CAPTURAR_IMAGEM action by getting the HttpWorker for the request and asking it to
 * put a captured frame into a dictionary. It then wraps the result as an XML response.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;




namespace Lorrara.EVDERIX.Camera.DirectShow
{
    [EVDERIXActionAttribute(name = "CAPTURAR_IMAGEM")]
    public class ActionCapturarImagem : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            EVDERIXDeviceFactory<HttpWorker> factory = new EVDERIXDeviceFactory<HttpWorker>();
            HttpWorker device = factory.getDevice(instanceController, data, false);


            IDictionary<string, string> dictionary = new Dictionary<string, string>();
            device.CapturaImagem(dictionary);

            // The only test of success is whether the "image" key was set; if it is missing, the
            // fixed error message is returned.
            if (dictionary.ContainsKey("image"))
                return XMLTools.createSuccessResponse(dictionary);
            return XMLTools.createErrorResponse("Não foi possível capturar imagem.");
        }
    }
}
