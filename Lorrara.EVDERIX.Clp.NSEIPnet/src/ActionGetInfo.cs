 /*
  * Handles GET_INFO by answering with the module's fixed id, name and device type from ModuleId;
  * the request payload and the controller are not read.
  */
 using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.NSEIPnet
{
    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var info = new Dictionary<string, string>();
            var mi = new ModuleId();
            info["id"] = mi.getId();
            info["nome"] = mi.getNome();
            info["deviceType"] = mi.getDeviceType();
            return XMLTools.createSuccessResponse(info);
        }
    }
}
