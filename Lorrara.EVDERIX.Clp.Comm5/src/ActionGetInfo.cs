/*
 * Handles GET_INFO without touching any device. It copies the fixed id, name and device type from
 * ModuleID into a map under the keys id, nome and deviceType, and returns that map as a success
 * response.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Comm5
{
    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var parms = new Dictionary<string, string>();
            var moduleID = new ModuleID();
            parms["id"] = moduleID.getId();
            parms["nome"] = moduleID.getNome();
            parms["deviceType"] = moduleID.getDeviceType();
            return XMLTools.createSuccessResponse(parms);
        }
    }
}
