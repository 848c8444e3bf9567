/*
 * Handles INICIAR_CAPTURA. A request whose device_id parameter is empty gets an error response.
 * Otherwise the reader is resolved through the factory and the reply is a success with status OK.
 */
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.MedidorAmostra.Generico
{
    [EVDERIXActionAttribute(name = "INICIAR_CAPTURA")]
    public class ActionIniciarCaptura : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            if (XMLTools.extractStringParam(data, "device_id") == String.Empty)
            {
                return XMLTools.createErrorResponse("Dispositivo não informado");
            }

            Dictionary<String, String> values = new Dictionary<String, String>();

            // Any exception from resolving the reader propagates before the OK reply is built.
            var reader = new EVDERIXDeviceFactory<GenericReader>().getDevice(instanceController, data);

            values["status"] = "OK";

            return XMLTools.createSuccessResponse(values);
        }
    }
}
