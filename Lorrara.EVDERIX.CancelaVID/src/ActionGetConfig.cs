using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.CancelaVID
{
    [EVDERIXAction(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        #region Implementation of IHRFAction

        /// <summary>
        /// retorna a configuração atual do dispositivo
        /// </summary>
        /// <param name="instanceController"></param>
        /// <param name="data"></param>
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            // recupera o worker da instancia em uso
            var worker = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data, false);

            // getConfig already wraps the fields in the standard success XML, so its bytes are
            // returned as they are.
            return worker.getConfig();
        }

        #endregion
    }
}
