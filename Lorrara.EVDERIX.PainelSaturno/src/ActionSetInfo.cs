/*
 * Handles SET_STATUS_SEMAFORO by requiring device_id and mensagem and then passing mensagem to
 * IpReader.PutLineSemaforo, where Aberto shows the green arrow and any other text the red one. A
 * missing field returns an error response without touching the device.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.PainelSaturno
{
    [EVDERIXAction(name = "SET_STATUS_SEMAFORO")]
    public class ActionSetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            //Faz o parse dos parâmetros 
            string device_id = XMLTools.extractStringParam(data, "device_id");
            string mensagem = XMLTools.extractStringParam(data, "mensagem");

            //Testa parâmetros obrigatórios
            if (string.IsNullOrEmpty(device_id))
                return XMLTools.createErrorResponse("Dispositivo não Informado");

            //Testa parâmetros obrigatórios
            if (string.IsNullOrEmpty(mensagem))
                return XMLTools.createErrorResponse("Mensagem não Informada para o dispositivo: " + device_id);

            Dictionary<string, string> returnParams = new Dictionary<string, string>();

            EVDERIXDeviceFactory< IpReader >  factory = new EVDERIXDeviceFactory<IpReader>();
            // If the send fails to connect, or fails on its third write, the exception leaves
            // execute before result is set, so OK is only reported after the frame was written.
            IHRFDevice device = factory.getDevice(instanceController, data, false);

            //Envia text
            ((IpReader)device).PutLineSemaforo(mensagem);

            returnParams["result"] = "OK";

            return XMLTools.createSuccessResponse(returnParams, null);
        }
    }

}
