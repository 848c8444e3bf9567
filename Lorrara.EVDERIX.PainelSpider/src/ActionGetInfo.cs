/*
 * Handles the GET_INFO action by returning the module's id, name and device type from ModuleID as
 * a success response. It ignores both the controller and the request payload.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.PainelSpider
{
    [EVDERIXActionAttribute(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            Dictionary<string, string> parametros = new Dictionary<string, string>();
            ModuleID moduleId = new ModuleID();
            parametros["id"] = moduleId.getId();
            parametros["nome"] = moduleId.getNome();
            parametros["deviceType"] = moduleId.getDeviceType();
            return XMLTools.createSuccessResponse(parametros);
        }
    }
}
