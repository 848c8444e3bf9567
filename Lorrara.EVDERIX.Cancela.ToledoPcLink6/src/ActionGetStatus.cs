/*
 * Action GET_STATUS re-reads the inputs through UpdateStatus, which connects first if needed. It
 * then reports status, the configured ip, entrada and saida, the handle as numFirex, and the last
 * DIO_OutBit result as statusFirex.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Cancela.ToledoPcLink6
{
    [EVDERIXActionAttribute(name = "GET_STATUS")]
    public class ActionGetStatus : IHRFAction
    {
        public byte[] execute(IHRFDeviceController instanceController, byte[] data)
        {
			Worker worker = new EVDERIXDeviceFactory<Worker>().getDevice(instanceController, data);
			worker.UpdateStatus();
			Dictionary<string, string> dic = new Dictionary<string, string>();
			dic["status"] = worker.CurrentStatus.ToString();
			dic["ip"] = worker.Config.Ip;
			dic["entrada"] = worker.Config.Entrada.ToString();
			dic["saida"] = worker.Config.Saida.ToString();
			dic["numFirex"] = worker.NumPlacaFirex.ToString();
			// Status is 0 until this Worker has sent a pulse.
			dic["statusFirex"] = worker.Status.ToString();
			return XMLTools.createSuccessResponse(dic);
		}
	}
}
