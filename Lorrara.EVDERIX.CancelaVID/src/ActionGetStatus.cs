/*
 * Answers GET_STATUS by polling the controller and returning the barrier state as text.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.CancelaVID
{
    [EVDERIXAction(name = "GET_STATUS")]
    public class ActionGetStatus : IHRFAction
    {
        #region Implementation of IHRFAction

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var worker = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data, false);

            // Refreshes CurrentStatus first; an HTTP failure or an unrecognised page sets
            // INDEFINIDO, so the reply is always ABERTO, FECHADO or INDEFINIDO.
            worker.UpdateStatus();
            
            var retDados = new Dictionary<string, string>
                {
                    {"status", worker.CurrentStatus.ToString()}
                };
           
            return XMLTools.createSuccessResponse(retDados);
        }

        #endregion
    }
}
