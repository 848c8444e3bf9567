/*
 * Action FECHAR_CANCELA gets the Worker from the factory and calls FecharCancela, which skips the
 * output pulse when the input already reads FECHADO. It then returns CurrentStatus as status.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Cancela.ToledoPcLink6
{
    [EVDERIXActionAttribute(name = "FECHAR_CANCELA")]
    public class ActionFecharCancela : IHRFAction
	{
		public byte[] execute(IHRFDeviceController instanceController, byte[] data)
		{
			Worker worker = new EVDERIXDeviceFactory<Worker>().getDevice(instanceController, data);
			worker.FecharCancela();
			Dictionary<string, string> dic = new Dictionary<string, string>();
			dic["status"] = worker.CurrentStatus.ToString();
			return XMLTools.createSuccessResponse(dic);
		}
	}
}
