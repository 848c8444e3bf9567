/*
 * Answers a GET_INFO request with the module's id, name and device type from ModuleId, packed as a
 * success response. The controller and request data are not read.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.SaturnoGPIO
{
    [EVDERIXActionAttribute(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            Dictionary<string, string> retorno = new Dictionary<string, string>();
            ModuleId moduleID =  new ModuleId();
            retorno["id"] = moduleID.getId();
            retorno["nome"] = moduleID.getNome();
            retorno["deviceType"] = moduleID.getDeviceType();

            return XMLTools.createSuccessResponse(retorno);
        }
    }
}
