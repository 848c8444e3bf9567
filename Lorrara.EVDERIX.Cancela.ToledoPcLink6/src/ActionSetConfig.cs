/*
 * Action SET_CONFIG applies the request XML to the Worker, which drops its cached connection, then
 * saves the same bytes under the module id and device name. Empty data still reaches SaveConfig.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Cancela.ToledoPcLink6
{
    [EVDERIXActionAttribute(name = "SET_CONFIG")]
    public class ActionSetConfig : IHRFAction
	{
		public byte[] execute(IHRFDeviceController instanceController, byte[] data)
		{
			Worker worker = new EVDERIXDeviceFactory<Worker>().getDevice(instanceController, data, true);

			worker.setConfig(data);

			//salvando no xml
			ConfigTools.SaveConfig(new ModuleId().getId(),worker.DeviceName, data);

			Dictionary<string, string> dic = new Dictionary<string, string>();
			dic["status"] = "OK";
			return XMLTools.createSuccessResponse(dic);
		}
	}
}
