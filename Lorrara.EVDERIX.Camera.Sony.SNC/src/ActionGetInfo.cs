/*
 * Handles GET_INFO without contacting any camera. It copies the module's id, name and device type
 * from ModuleID into a success response.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;


namespace Lorrara.EVDERIX.Camera.Sony.SNC
{
    /// <summary>
    /// Ação GetInfo
    /// </summary>
    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            IDictionary<string, string> response = new Dictionary<string, string>();

            ModuleID mid = new ModuleID();

            response["id"] = mid.getId();
            response["nome"] = mid.getNome();
            response["deviceType"] = mid.getDeviceType();
            
            return XMLTools.createSuccessResponse(response, null);
        }
    }
}
