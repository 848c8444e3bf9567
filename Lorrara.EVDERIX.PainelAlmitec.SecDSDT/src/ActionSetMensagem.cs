/*
 * Handles SET_MENSAGEM: checks that the request names a device and carries a message, then sends
 * the message to that display and answers OK.
 */
namespace Lorrara.EVDERIX.PainelAlmitec.SecDSDT
{
    using System.Collections.Generic;
    using Lorrara.EVDERIX.Lib;

    [EVDERIXAction(name = "SET_MENSAGEM")]
    public class ActionSetMensagem : IHRFAction
    {

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            string idDisplay = XMLTools.extractStringParam(data, "device_id");
            string mensagem = XMLTools.extractStringParam(data, "mensagem");

            // Both checks run before the device is fetched, so an incomplete request never reaches
            // the display.
            if (string.IsNullOrEmpty(idDisplay))
            {
                return XMLTools.createErrorResponse("Dispositivo não Informado");
            }

            if (string.IsNullOrEmpty(mensagem))
            {
                return XMLTools.createErrorResponse(string.Format("Mensagem não Informada para o dispositivo: {0}", idDisplay));
            }

            var disp = new EVDERIXDeviceFactory<IPReader>().getDevice(instanceController, data, false);

            // PutLine throws if the display rejects the clear/initialise step, the text exceeds 32
            // characters, or all three send attempts fail; nothing here catches it.
            disp.PutLine(mensagem);

            return XMLTools.createSuccessResponse(
                new Dictionary<string, string>() { { "result", "OK" } },
                null);
        }
    }
}
