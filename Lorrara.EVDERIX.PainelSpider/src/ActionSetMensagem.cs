/*
 * Handles the SET_MENSAGEM action. It checks device_id and then mensagem, and returns an error
 * response for whichever is missing first. Otherwise it sends the text to the display through
 * IpReader.PutLine and replies OK.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.PainelSpider
{
	[EVDERIXActionAttribute(name = "SET_MENSAGEM")]
	public class ActionSetMensagem : IHRFAction
	{
		public byte[] execute(IHRFDeviceController instanceController, byte[] data)
		{
			string deviceId = XMLTools.extractStringParam(data, "device_id");
			string mensagem = XMLTools.extractStringParam(data, "mensagem");
			if (string.IsNullOrEmpty(deviceId))
			{
                return XMLTools.createErrorResponse("Dispositivo não Informado");
            }
			if (string.IsNullOrEmpty(mensagem))
			{
                return XMLTools.createErrorResponse("Mensagem não Informada para o dispositivo: " + deviceId);
			}
			Dictionary<string, string> parametros = new Dictionary<string, string>();
			// PutLine connects, sends and closes within this call, and it rethrows after three
			// failed writes, so OK is returned only after a successful send.
			new EVDERIXDeviceFactory<IpReader>().getDevice(instanceController, data, false).PutLine(mensagem);
			parametros["result"] = "OK";
			return XMLTools.createSuccessResponse(parametros);
		}
	}
}
