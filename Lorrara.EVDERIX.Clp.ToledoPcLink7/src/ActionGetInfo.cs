/*
 * Handles GET_INFO without touching any device: the request data is ignored, and the constant
 * module id, name and device type from ModuleId are returned as a success response.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink7
{
    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var prms = new Dictionary<string, string>();
            var moduleId = new ModuleId();
            prms["id"] = moduleId.getId();
            prms["nome"] = moduleId.getNome();
            prms["deviceType"] = moduleId.getDeviceType();

            return XMLTools.createSuccessResponse(prms);
        }
    }
}
