using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.MR6100
{
    /// <summary>
    /// Classe que representa uma ação do tipo SET_CONFIG.
    /// </summary>
    [EVDERIXActionAttribute(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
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
            // Passing true here differs from the other actions, which pass false for this flag.
            HttpWorker device = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data, true);
            // The in-memory settings are updated first and then persisted under the module id and
            // device name, so a restart reloads the same address and port.
            device.setConfig(data);
            // The raw request bytes are saved as they arrived, not the parsed Config.
            ConfigTools.SaveConfig(new ModuleId().getId(), device.DeviceName, data);
            return XMLTools.createSuccessResponse(
                new Dictionary<string, string>() { { "status", "OK" } }, 
                null
                );
        }
        #endregion
    }
}
