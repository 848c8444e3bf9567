/*
 * Maps the FECHAR_CANCELA action to the worker's close command and answers with an empty XML
 * success response.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.CancelaVID
{
    [EVDERIXAction(name = "FECHAR_CANCELA")]
    public class ActionFecharCancela : IHRFAction
    {
        #region Implementação de IHRFAction

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var worker = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data, false);

            // The relay command goes out only when the polled status is ABERTO; otherwise nothing
            // is sent, yet success is still returned.
            worker.FecharCancela();

            // monta no formato padrão XML, response Ok
            return XMLTools.createSuccessResponse(new Dictionary<string, string>());
        }

        #endregion
    }
}
