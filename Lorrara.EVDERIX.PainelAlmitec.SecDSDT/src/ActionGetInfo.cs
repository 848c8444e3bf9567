/*
 * Handles GET_INFO by returning a success response with the module's id, name and device type.
 */
namespace Lorrara.EVDERIX.PainelAlmitec.SecDSDT
{
    using System.Collections.Generic;
    using Lorrara.EVDERIX.Lib;

    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            // ModuleID returns fixed strings, so every call gets the same answer.
            ModuleID module = new ModuleID();

            return XMLTools.createSuccessResponse(new Dictionary<string, string>() { { "id", module.getId() }, { "nome", module.getNome() }, {"deviceType", module.getDeviceType()} }, null);
        }
    }
}
