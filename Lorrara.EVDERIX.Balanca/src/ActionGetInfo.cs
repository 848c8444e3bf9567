/*
 * Replies with the module's fixed identity from ModuleID: its id, display name and device type.
 * Neither the request data nor the controller is consulted, so the answer is the same for every
 * device name.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Balanca
{
    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            Dictionary<string, string> parts = new Dictionary<string, string>();
            ModuleID moduleID = new ModuleID();

            parts["id"] = moduleID.getId();
            parts["nome"] = moduleID.getNome();
            parts["deviceType"] = moduleID.getDeviceType();
            
            return XMLTools.createSuccessResponse(parts);
        }
    }
}
