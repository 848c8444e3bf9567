/*
 * Applies settings from the request to the worker, persists them under the module id and device
 * name, and replies with status OK.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.CancelaVID
{
    [EVDERIXAction(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
    {
        #region Implementação de IHRFAction

        /// <summary>
        /// seta a configuração atual do dispositivo
        /// </summary>
        /// <param name="instanceController"></param>
        /// <param name="data"></param>
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            // recupera o worker da instancia em uso
            var worker = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data, true);

            // Empty data leaves Config unchanged but is still saved below; otherwise every field
            // is replaced, with tempo read as an integer.
            worker.setConfig(data);
            
            var module = new ModuleID();

            // Stores the raw request bytes, not the parsed Config.
            ConfigTools.SaveConfig(module.getId(), worker.DeviceName, data);

            var respData = new Dictionary<string, string>()
                               {
                                   {"status", "OK"}
                               };
            
            return XMLTools.createSuccessResponse(respData);
        }

        #endregion
    }
}
