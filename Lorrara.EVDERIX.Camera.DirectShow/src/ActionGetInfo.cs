/*
 * Handles GET_INFO by reporting the module's identity from ModuleID as id, nome and deviceType in
 * a success response.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;


namespace Lorrara.EVDERIX.Camera.DirectShow
{
    [EVDERIXActionAttribute(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            // No device is fetched here, so the reply depends only on ModuleID's constant values.
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            ModuleID mid = new ModuleID();
            dictionary["id"] = mid.getId();
            dictionary["nome"] = mid.getNome();
            dictionary["deviceType"] = mid.getDeviceType();
            return XMLTools.createSuccessResponse(dictionary);
        }
    }
}
