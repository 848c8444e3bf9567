/*
 * Handles the EMITIR_SOM action. It obtains the speaker worker for the request and asks it to
 * speak the requested phrase. The outcome is returned as an XML success response or an XML error
 * response.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Sonoro
{
    [EVDERIXAction(name = "EMITIR_SOM")]
    public class ActionEmitirSom : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            try
            {
                var speakerWorker = new EVDERIXDeviceFactory<SpeakerWorker>().getDevice(instanceController, data, false);
                IDictionary<string, string> dictionary = new Dictionary<string, string>();
                speakerWorker.EmitirSom(dictionary, data);
                // EmitirSom adds the sonoro key only after speaking and playback return; if it
                // throws instead, the catch below appends the exception message to the error text.
                if (dictionary.ContainsKey("sonoro"))
                {
                    return XMLTools.createSuccessResponse(dictionary, null);
                }
                return XMLTools.createErrorResponse("Não foi possível reproduzir o som.");
            }
            catch (Exception e)
            {
                return XMLTools.createErrorResponse("Não foi possível reproduzir o som. " + e.Message);
            }
        }
    }
}
