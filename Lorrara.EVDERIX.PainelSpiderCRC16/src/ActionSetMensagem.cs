/*
 * Handles SET_MENSAGEM: it returns an error response naming whichever of device_id or mensagem is
 * missing, otherwise sends the text to the IpReader panel and answers OK.
 */
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace Lorrara.EVDERIX.PainelSpiderCRC16
{
    [EVDERIXAction(name = "SET_MENSAGEM")]
    public class ActionSetMensagem : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            string deviceid = XMLTools.extractStringParam(data, "device_id");
            string mensagem = XMLTools.extractStringParam(data, "mensagem");
            
            if (String.IsNullOrEmpty(deviceid))
                return XMLTools.createErrorResponse("Dispositivo não Informado");
            
            if (String.IsNullOrEmpty(mensagem))
                return XMLTools.createErrorResponse("Mensagem não Informada para o dispositivo: " + deviceid);
            
            var result = new Dictionary<string, string>();
            // PutLine sends one framed message and tries up to three times, waiting for an SOH
            // reply each time; a third failure throws out of this method instead of producing an
            // error response.
            new EVDERIXDeviceFactory<IpReader>().getDevice(instanceController, data, false)
                                            .PutLine(mensagem);
            result["result"] = "OK";

            return XMLTools.createSuccessResponse(result, null);
        }

    }
}
