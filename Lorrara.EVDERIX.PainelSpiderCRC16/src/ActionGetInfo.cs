/*
 * Answers GET_INFO with the module's fixed identity, the id and name from ModuleID, packed as a
 * success response; the request data is ignored and no device is contacted.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.PainelSpiderCRC16
{
    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            var moduleId = new ModuleID() ;
            result["id"] = moduleId.getId();
            result["nome"] = moduleId.getNome();

            return XMLTools.createSuccessResponse(result, null);
        }

    }
}
