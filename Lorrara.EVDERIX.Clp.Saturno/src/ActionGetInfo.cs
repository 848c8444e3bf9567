/*
 * Reports this library's id and name from ModuleID as a success response, without looking up a
 * driver or opening a connection.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.Saturno
{
    [EVDERIXActionAttribute(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            Dictionary<string, string> resp = new Dictionary<string, string>();
            ModuleID module = new ModuleID();
            resp["id"] = module.getId();
            resp["nome"] = module.getNome();
            return XMLTools.createSuccessResponse(resp);
        }
    }
}
