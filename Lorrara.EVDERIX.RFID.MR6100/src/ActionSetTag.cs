using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.MR6100
{
    /// <summary>
    /// Classe que representa uma ação do tipo SET_TAG.
    /// </summary>
    [EVDERIXActionAttribute(name = "SET_TAG")]
    public class ActionSetTag : IHRFAction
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
            // SetTag does nothing, so this action always answers with success and an empty
            // parameter set.
            HttpWorker device = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data, false);
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            // Success is reported even though no tag is written to the reader.
            device.SetTag(parameters);
            return XMLTools.createSuccessResponse(parameters, null);
        }
        #endregion
    }
}
