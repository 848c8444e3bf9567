/*
 * Handles GET_INFO by returning a success response with three fixed values from ModuleId: its
 * identifier under "id", its name under "nome" and its device type under "deviceType".
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;
using Lorrara.EVDERIX;

namespace Lorrara.EVDERIX.OCR.CalteLixLib
{
    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            Dictionary<string, string> RetParams = new Dictionary<string, string>();
            ModuleId module = new ModuleId();
            RetParams["id"] = module.getId();
            RetParams["nome"] = module.getNome();
            RetParams["deviceType"] = module.getDeviceType();
            return XMLTools.createSuccessResponse(RetParams);
        }
    }
}
