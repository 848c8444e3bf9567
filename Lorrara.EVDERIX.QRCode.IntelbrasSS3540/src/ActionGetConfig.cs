using Lorrara.EVDERIX.Lib;
using System;

namespace Lorrara.EVDERIX.QRCode.IntelbrasSS3540
{
    /// <summary>
    /// Action GET_CONFIG
    /// </summary>
    [EVDERIXActionAttribute(name = "GET_CONFIG")]
    public class ActionGetConfig : IHRFAction
    {
        /// <summary>
        /// Retorna a configuração do dispositivo
        /// </summary>
        /// <param name="instanceController"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            // The third argument is passed as false here, while SET_CONFIG passes true; the
            // device's stored settings are left as they are.
            HttpWorker device = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data, false);
            return device.getConfig();
        }
    }
}
