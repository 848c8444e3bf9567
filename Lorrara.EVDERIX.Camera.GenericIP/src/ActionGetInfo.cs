/*
 * Handles GET_INFO by building a success response from the fixed strings ModuleID returns, under
 * the keys id, nome and deviceType. It resolves no device and never reads either argument.
 */
using Lorrara.EVDERIX.Lib;
namespace Lorrara.EVDERIX.Camera.GenericIP
{
    [EVDERIXAction(name = "GET_INFO")]
    public class ActionGetInfo : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
            IModuleID moduleId = new ModuleID();

            System.Collections.Generic.IDictionary<string, string> retorno = new System.Collections.Generic.Dictionary<string, string>();
            retorno["id"] = moduleId.getId();
            retorno["nome"] = moduleId.getNome();
            retorno["deviceType"] = moduleId.getDeviceType();

            return XMLTools.createSuccessResponse(retorno);

        }
    }
}
