/*
 * Answers GET_TAG by checking the reader server through the native library first, and only when
 * that check passes reading the current plate into the dictionary returned as a success reply.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Dortelio.CLP.Etech
{
    [EVDERIXAction(name = "GET_TAG")]
    public class ActionGetTag : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            HttpWorker wtc = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data);

            IDictionary<string, string> resultDictionary = new Dictionary<string, string>();

            // A failed check returns an error reply instead of throwing, and GetTag is then never
            // called.
            if (!wtc.VerificaStatusServidor())
            {
                return XMLTools.createErrorResponse("Falha na comunicação com Antena 1.");
            }

            wtc.GetTag(resultDictionary);

            return XMLTools.createSuccessResponse(resultDictionary, null);
        }
    }
}
