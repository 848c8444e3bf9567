/*
 * Handles GET_INFO by copying the fixed id, name and device type from ModuleID into a success
 * response under the keys id, nome and deviceType. The request data is not read.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.PainelSaturno
{
    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        /**
         * Recupera informações do módulo
         * 
         * @return XML: <parms>
         <id>
         <nome>
         <deviceType>
         * */
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            Dictionary<string, string> returnParams = new Dictionary<string, string>();

            ModuleID moduleID = new ModuleID();
            returnParams["id"] = moduleID.getId();
            returnParams["nome"] = moduleID.getNome();
            returnParams["deviceType"] = moduleID.getDeviceType();

            return XMLTools.createSuccessResponse(returnParams, null);
        }
    }
}
