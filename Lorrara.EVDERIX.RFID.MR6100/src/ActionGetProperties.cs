using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.MR6100
{
    /// <summary>
    /// Classe que representa uma ação do tipo GET_PROPERTIES.
    /// </summary>
    [EVDERIXActionAttribute(name = "GET_PROPERTIES")]
    public class ActionGetProperties : IHRFAction
    {
        #region IHRFAction Members
        /// <summary>
        /// Implementação do método execute utilizando um controlador e os dados recebidos pela requisição da ação.
        /// </summary>
        /// <param name="instanceController">Instancia do IHRFDeviceController utilizada para envio de eventos.</param>
        /// <param name="data">Dados da Requisição da ação.</param>
        /// <returns>Dados para a resposta da ação.</returns>
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            // GetPropriedades clears the dictionary before filling it, so only its three keys
            // reach the response.
            HttpWorker device = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data, false);
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            device.GetPropriedades(parameters);
            // Keys with a null value, such as "leitura" and "timeout", are passed to the response
            // builder as they are.
            return XMLTools.createSuccessResponse(parameters, null);
        }
        #endregion
    }
}
