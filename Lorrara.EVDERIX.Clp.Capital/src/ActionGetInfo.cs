/*
 * Handles GET_INFO from constants alone: the request data and controller are ignored, and the
 * reply holds the id, nome and deviceType returned by a fresh ModuleID.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Capital
{
    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            IDictionary<string, string> result = new Dictionary<string, string>();

            IModuleID instance = new ModuleID();

            result["id"] = instance.getId();
            result["nome"] = instance.getNome();
            result["deviceType"] = instance.getDeviceType();

            return XMLTools.createSuccessResponse(result, null);
        }
    }
}
