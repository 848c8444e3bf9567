/*
 * Answers GET_INFO without touching any device. It copies the module's id, display name and device
 * type from ModuleID into a success response under the keys id, nome and deviceType.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.JornalIndoor
{
    [EVDERIXActionAttribute(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            IModuleID tmp = new ModuleID();

            dic["id"] = tmp.getId();
            dic["nome"] = tmp.getNome();
            dic["deviceType"] = tmp.getDeviceType();

            return XMLTools.createSuccessResponse(dic);
        }
    }
}
