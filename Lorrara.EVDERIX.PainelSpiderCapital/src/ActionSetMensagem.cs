/*
 * Handles SET_MENSAGEM by rejecting a request that lacks device_id or mensagem with an error
 * response. Otherwise it gets the device from the factory and sends the text through PutLine.
 * PutLine blocks through its pauses and retries, and an exception it rethrows leaves execute
 * without a response.
 */
namespace Lorrara.EVDERIX.PainelSpiderCapital
{
    using System.Collections.Generic;

    using Lib;

    [EVDERIXActionAttribute(name = "SET_MENSAGEM")]
    public class ActionSetMensagem : IHRFAction
    {

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            string deviceId = XMLTools.extractStringParam(data, "device_id");
            string msg = XMLTools.extractStringParam(data, "mensagem");

            if (string.IsNullOrEmpty(deviceId))
            {
                return XMLTools.createErrorResponse("Dispositivo não Informado");
            }

            if (string.IsNullOrEmpty(msg))
            {
                return XMLTools.createErrorResponse("Mensagem não Informada para o dispositivo: " + deviceId);
            }

            var ret_param = new Dictionary<string, string>();

            var factory = new EVDERIXDeviceFactory<IpReader>();

            IpReader r = factory.getDevice(instanceController, data, false);

            r.PutLine(msg);

            ret_param["result"] = "OK";

            return XMLTools.createSuccessResponse(ret_param, null);
        }

    }
}
