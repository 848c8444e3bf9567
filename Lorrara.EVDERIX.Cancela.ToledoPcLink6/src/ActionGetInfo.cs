/*
 * Action GET_INFO answers with the module's fixed id, nome and deviceType from ModuleId. It
 * ignores the controller and the request data, and needs no Worker or device connection.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Cancela.ToledoPcLink6
{

	[EVDERIXActionAttribute(name = "GET_INFO")]
	public class ActionGetInfo : IHRFAction
	{
		public byte[] execute(IHRFDeviceController instanceController, byte[] data)
		{
			Dictionary<string, string> dic = new Dictionary<string, string>();
			ModuleId mod = new ModuleId();
			dic["id"] = mod.getId();
			dic["nome"] = mod.getNome();
			dic["deviceType"] = mod.getDeviceType();
			return XMLTools.createSuccessResponse(dic);
		}
	}
}
