/*
 * Handles GET_INFO without touching any device. It reports the module's fixed id, name and device
 * type from ModuleID as a success response.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.IntelbrasCT3000
{
    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            Dictionary<string, string> lParams = new Dictionary<string, string>();

            ModuleID info = new ModuleID();

            lParams["id"] = info.getId();
            lParams["nome"] = info.getNome();
            lParams["deviceType"] = info.getDeviceType();

            return XMLTools.createSuccessResponse(lParams);
        }
    }
}
