/*
 * Handles GET_INFO by replying with the module's fixed id, name and device type from ModuleID,
 * without contacting any camera.
 */
using System.Collections.Generic;

using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Camera.IPVT
{
	[EVDERIXAction(name="GET_INFO")]
	public class ActionGetInfo: IHRFAction
	{
		public byte[] execute(IHRFDeviceController instanceController, byte[] data)
		{
			IDictionary<string, string> dictionary = new Dictionary<string, string> ();
			ModuleID moduleId = new ModuleID ();

			dictionary ["id"] = moduleId.getId ();
			dictionary ["nome"] = moduleId.getNome ();
			dictionary ["deviceType"] = moduleId.getDeviceType ();
			return XMLTools.createSuccessResponse (dictionary, null);
		}	
	}
}
