/*
 * Handles GET_INFO by building a success response from the module identity in ModuleId: its id,
 * nome and device type; the request data is not read.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink6
{
    [EVDERIXActionAttribute(name="GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            Dictionary<String, String> info = new Dictionary<String, String>();
            IModuleID moduleInfo = new ModuleId();
            info["id"] = moduleInfo.getId();
            info["nome"] = moduleInfo.getNome();
            info["deviceType"] = moduleInfo.getDeviceType();

            return XMLTools.createSuccessResponse(info);
        }
    }
}
