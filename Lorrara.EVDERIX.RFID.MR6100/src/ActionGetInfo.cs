using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.RFID.MR6100
{
    /// <summary>
    /// Ação EVDERIX que representa uma chamada gerenciador, através de uma requisição tipo GET, na qual será retornado os dados contidos na mesma.
    /// </summary>
    [EVDERIXActionAttribute(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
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
            // These values are fixed strings from ModuleId, so the answer never depends on the
            // reader or on the request data.
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            ModuleId id = new ModuleId();
            parameters["id"] = id.getId();
            parameters["nome"] = id.getNome();
            parameters["deviceType"] = id.getDeviceType();

            return XMLTools.createSuccessResponse(parameters, null);
        }
        #endregion
    }
}
