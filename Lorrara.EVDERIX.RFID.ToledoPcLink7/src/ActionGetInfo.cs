/*
 * Answers GET_INFO with the module's id, name and device type from ModuleId. It looks up no device
 * and returns a success response keyed id, nome and deviceType.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.RFID.ToledoPcLink7
{
    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            ModuleId moduleId = new ModuleId();
            parameters["id"] = moduleId.getId();
            parameters["nome"] = moduleId.getNome();
            parameters["deviceType"] = moduleId.getDeviceType();

            return XMLTools.createSuccessResponse(parameters);
        }
    }
}
