/*
 * Action ABRIR_CANCELA gets the Worker for this request from the factory and calls AbrirCancela.
 * It then returns the resulting CurrentStatus as the status entry of an XML success response.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Cancela.ToledoPcLink6
{
    [EVDERIXActionAttribute(name = "ABRIR_CANCELA")]
    public class ActionAbrirCancela : IHRFAction
	{
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
			Worker worker = new EVDERIXDeviceFactory<Worker>().getDevice(instanceController, data);
			worker.AbrirCancela();
			Dictionary<string, string> dic = new Dictionary<string, string>();
			dic["status"] = worker.CurrentStatus.ToString();
			return XMLTools.createSuccessResponse(dic);
		}
	}
}
