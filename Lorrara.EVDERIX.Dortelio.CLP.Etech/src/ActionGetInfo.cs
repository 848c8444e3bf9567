/*
 * Answers GET_INFO with a success XML reply that holds the module's id, name and device type,
 * without touching any device.
 */
namespace Lorrara.EVDERIX.Dortelio.CLP.Etech
{
    using Lorrara.EVDERIX.Lib;
    using System.Collections.Generic;

    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            Dictionary<string, string> resp = new Dictionary<string, string>();
            // Each ModuleID getter returns a hard-coded string, so the reply is the same on every
            // call.
            ModuleID moduleid = new ModuleID();
            resp["id"] = moduleid.getId();
            resp["nome"] = moduleid.getNome();
            resp["deviceType"] = moduleid.getDeviceType();
            return XMLTools.createSuccessResponse(resp, null);

        }
    }
}
