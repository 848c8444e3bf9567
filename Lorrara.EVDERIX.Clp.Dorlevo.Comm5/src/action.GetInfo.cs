/*
 * Handles GET_INFO by returning the module id and name from ModuleID; the request data is not
 * read.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.Dorlevo.Comm5
{
    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var dict = new Dictionary<string, string>();
            var mid = new ModuleID();
            dict["id"] = mid.getId();
            dict["nome"] = mid.getNome();

            return XMLTools.createSuccessResponse(dict, null);
        }
    }
}
