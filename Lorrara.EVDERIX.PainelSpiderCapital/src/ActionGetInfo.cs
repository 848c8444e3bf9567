/*
 * Answers GET_INFO with this module's id, name and device type from ModuleID, wrapped in a success
 * response; the request data and controller are not read.
 */
namespace Lorrara.EVDERIX.PainelSpiderCapital
{
    using System.Collections.Generic;

    using Lib;

    [EVDERIXActionAttribute(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {

        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {

            var res = new Dictionary<string, string>();

            var moduleId = new ModuleID();

            res["id"] = moduleId.getId();
            res["nome"] = moduleId.getNome();
            res["deviceType"] = moduleId.getDeviceType();

            return XMLTools.createSuccessResponse(res, null);

        }

    }
}
