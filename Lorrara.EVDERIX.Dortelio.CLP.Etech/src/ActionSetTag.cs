/*
 * Answers SET_TAG by copying up to three known parameters from the request into a dictionary and
 * checking the reader server. It then either finishes a process or writes a plate for one, and
 * returns the dictionary after the worker has replaced its contents with a result entry.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Dortelio.CLP.Etech
{
    [EVDERIXAction(name = "SET_TAG")]
    public class ActionSetTag : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            HttpWorker wtc = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data);

            IDictionary<string, string> resultDictionary = new Dictionary<string, string>();
            // Only parameters present in the request are copied, so a missing codigoProcesso
            // leaves no key and the worker's lookup throws KeyNotFoundException.
            foreach (var key in new[] { "codigoProcesso", "placa", "finalizaProcesso" })
                if (data.extractStringParam(key) != null) resultDictionary[key] = data.extractStringParam(key);

            if (!wtc.VerificaStatusServidor())
            {
                return XMLTools.createErrorResponse("Falha na comunicação com Antena 1.");
            }

            // The mere presence of finalizaProcesso selects finishing whatever its value, so
            // finalizaProcesso=false still finishes the process.
            if (resultDictionary.ContainsKey("finalizaProcesso"))
            {
                wtc.FinalizaProcesso(resultDictionary);
            }
            else
            {
                wtc.SetTag(resultDictionary);
            }

            return XMLTools.createSuccessResponse(resultDictionary, null);
        }
    }
}
