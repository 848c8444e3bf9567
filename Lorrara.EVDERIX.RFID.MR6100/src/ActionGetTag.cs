using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.MR6100
{
    /// <summary>
    /// Classe que representa uma ação do tipo GET_TAG.
    /// </summary>
    [EVDERIXActionAttribute(name = "GET_TAG")]
    public class ActionGetTag : IHRFAction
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
            // The factory is called with false here, unlike SET_CONFIG, so the worker is obtained
            // for reading without the request data being applied as its configuration.
            HttpWorker device = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data, false);
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            // GetTag connects to the reader if needed and adds the key "placa_cavalo", whose value
            // is empty when no tag was read.
            device.GetTag(parameters);
            return XMLTools.createSuccessResponse(parameters, null);
        }
        #endregion
    }
}
