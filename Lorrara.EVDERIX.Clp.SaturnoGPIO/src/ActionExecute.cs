using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.SaturnoGPIO
{
    /// <summary>
    /// Handles the EXECUTE request by routing a named command to one sensor device registered under
    /// the CLP instance.
    /// </summary>
    [EVDERIXActionAttribute(name = "EXECUTE")]
    public class ActionExecute : IHRFAction
    {

        /// <summary>
        /// Any failure in lookup or invocation propagates to the host; no error response is built
        /// here.
        /// </summary>
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            // Obtem o controlador do dispositivo CLP conectado
            EVDERIXDeviceFactory<ModbusSaturnoGPIO> clpConnected = new EVDERIXDeviceFactory<ModbusSaturnoGPIO>();

            // Identifica a instancia do dispositivo CLP
            string config_id = XMLTools.extractStringParam(data, "config_id");

            // Obtem o dispositivo CLP
            ModbusSaturnoGPIO clp = clpConnected.getDevice(instanceController, config_id, false);

            // Qual dispositivo será realizado a operacao
            string deviceId = XMLTools.extractStringParam(data, "device_id");

            // Operacao a ser realizada (metodo da classe do dispositivo)
            string action = XMLTools.extractStringParam(data, "action");

            // parametros da chamada do metodo
            Dictionary<string, string> prms = new Dictionary<string, string>();

            // Executa a operacao
            IDictionary<string, string> retorno = clp.execute(deviceId, action, prms);

            // Responde para chamada source
            return XMLTools.createSuccessResponse(retorno, null);
        }
    }
}
