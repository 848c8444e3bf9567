/*
 * Answers GET_INFO with the module's id, name and device type, taken from ModuleID, without
 * creating or contacting any device worker.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.CancelaVID
{
    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        #region Implementation of IHRFAction

        /// <summary>
        /// retorns as informações do modulo
        /// </summary>
        /// <param name="instanceController"></param>
        /// <param name="data"></param>
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var respData = new Dictionary<string, string>();

            // ModuleID returns constant strings, so every call produces the same response
            // regardless of the instance or the request data.
            var ifaceInfo = new ModuleID();

            respData["id"] = ifaceInfo.getId();
            respData["nome"] = ifaceInfo.getNome();
            respData["deviceType"] = ifaceInfo.getDeviceType(); 

            return XMLTools.createSuccessResponse(respData);
        }

        #endregion
    }
}
