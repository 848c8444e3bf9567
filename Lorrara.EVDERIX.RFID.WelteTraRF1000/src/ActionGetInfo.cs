/*
 * Handles GET_INFO without touching any device: it copies the identifier, name and device type
 * reported by ModuleID into the keys id, nome and deviceType and wraps them in a success response.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.WelteTraRF1000
{
    [EVDERIXActionAttribute(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var parameters = new Dictionary<string, string>();
            var moduleId = new ModuleID();
            parameters["id"] = moduleId.getId();
            parameters["nome"] = moduleId.getNome();
            parameters["deviceType"] = moduleId.getDeviceType();

            return XMLTools.createSuccessResponse(parameters);
        }
    }
}
