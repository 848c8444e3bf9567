/*
 * Handles the GET_INFO action without touching any device: it copies the module's fixed id, name
 * and device type from ModuleId into a map and wraps it as a success response.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Balanca.Toledo8540Remota
{
    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var map = new Dictionary<string, string>();
            var module = new ModuleId();
            map["id"] = module.getId();
            map["nome"] = module.getNome();
            map["deviceType"] = module.getDeviceType();

            return XMLTools.createSuccessResponse(map);
        }
    }
}
