/*
 * Handles GET_INFO by answering with this module's fixed identity. It uses neither a device nor
 * the request data.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.Telnet
{
    [EVDERIXActionAttribute(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            Dictionary<string, string> respData = new Dictionary<string, string>();
            // The keys id, nome and deviceType carry the three constant strings returned by
            // ModuleId.
            ModuleId id = new ModuleId();
            respData["id"] = id.getId();
            respData["nome"] = id.getNome();
            respData["deviceType"] = id.getDeviceType();
            return XMLTools.createSuccessResponse(respData);
        }
    }
}
