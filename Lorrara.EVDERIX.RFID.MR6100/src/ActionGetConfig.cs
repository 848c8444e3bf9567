using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.MR6100
{
    /// <summary>
    /// Classe que representa uma ação do tipo GET_CONFIG.
    /// </summary>
    [EVDERIXActionAttribute(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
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
            // The device's getConfig already builds the full success response, so it is returned
            // without further wrapping.
            HttpWorker device = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data, false);
            return device.getConfig();
        }
        #endregion
    }
}
