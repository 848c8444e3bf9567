/*
 * Handles GET_INFO without touching any device: it answers with the module's fixed id and
 * descriptive name from ModuleID, under the keys "id" and "nome".
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Pager.LRSN
{
    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var ret = new Dictionary<string, string>();
            var moduleInfo = new ModuleID();
            ret["id"] = moduleInfo.getId();
            ret["nome"] = moduleInfo.getNome();
            return XMLTools.createSuccessResponse(ret);
        }
    }
}
