/*
 * Handles SET_MENSAGEM. It checks device_id and requires at least one of the three message texts,
 * then gathers every text, size, colour and arrow field into one dictionary for IpReader.PutLine,
 * which chooses between single-line and multiline output. A request carrying only statusSemaforo
 * is rejected, because the check looks at the texts alone.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.PainelSaturno
{
    [EVDERIXAction(name = "SET_MENSAGEM")]
    public class ActionSetMensagem : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            
            //Faz o parse dos parâmetros 
            string device_id = XMLTools.extractStringParam(data, "device_id");
             
            
            //Testa parâmetros obrigatórios
            if (string.IsNullOrEmpty(device_id))
                return XMLTools.createErrorResponse("Dispositivo não Informado");

            // GetParams always adds all eleven keys, so the indexer lookups in the check below
            // never throw KeyNotFoundException, even for fields absent from the request.
            Dictionary<string, string> parms = GetParams(data);

            //Testa parâmetros obrigatórios
            if (string.IsNullOrEmpty(parms["mensagem"]) &&
                string.IsNullOrEmpty(parms["mensagem2"]) &&
                string.IsNullOrEmpty(parms["mensagem3"]))
                return XMLTools.createErrorResponse("Mensagem não Informada para o dispositivo: " + device_id);

            EVDERIXDeviceFactory< IpReader >  factory = new EVDERIXDeviceFactory<IpReader>();
            // Connection errors, and the third failed write, propagate out of PutLine, so the OK
            // result below is built only after the send has returned.
            IHRFDevice device = factory.getDevice(instanceController, data, false);

            //Envia text
            ((IpReader)device).PutLine(parms);


            Dictionary<string, string> returnParams = new Dictionary<string, string> { { "result", "OK" } };

            return XMLTools.createSuccessResponse(returnParams, null);
        }

        /// <summary>
        /// Key names must match those IpReader reads by indexer; a key left out here would make
        /// PutLine or its helpers throw KeyNotFoundException.
        /// </summary>
        private Dictionary<string, string> GetParams(byte[] data)
        {
            Dictionary<string, string> parms = new Dictionary<string, string>
            {
                { "mensagem", XMLTools.extractStringParam(data, "mensagem") },
                { "mensagem2", XMLTools.extractStringParam(data, "mensagem2") },
                { "mensagem3", XMLTools.extractStringParam(data, "mensagem3") },
                { "tamMensagem1", XMLTools.extractStringParam(data, "tamMensagem1") },
                { "tamMensagem2", XMLTools.extractStringParam(data, "tamMensagem2") },
                { "tamMensagem3", XMLTools.extractStringParam(data, "tamMensagem3") },
                { "corMensagem1", XMLTools.extractStringParam(data, "corMensagem1") },
                { "corMensagem2", XMLTools.extractStringParam(data, "corMensagem2") },
                { "corMensagem3", XMLTools.extractStringParam(data, "corMensagem3") },
                { "statusSemaforo", XMLTools.extractStringParam(data, "statusSemaforo") },
                { "tamSemaforo", XMLTools.extractStringParam(data, "tamSemaforo") },
            };

            return parms;
        }
    }
}
