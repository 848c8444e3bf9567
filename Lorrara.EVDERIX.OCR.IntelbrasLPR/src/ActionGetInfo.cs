/*
 * Answers GET_INFO without touching any device: it reads the module's id and name from ModuleId
 * and returns them as the "id" and "nome" entries of a success response.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.OCR.IntelbrasLPR
{
    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            var resp = new Dictionary<string, string>();
            var moduleId = new ModuleId();
            resp["id"] = moduleId.getId();
            resp["nome"] = moduleId.getNome();
            return XMLTools.createSuccessResponse(resp, null);
        }
    }
}
