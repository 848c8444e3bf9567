/*
 * Handles the CAPTURAR_IMAGEM action. It gets the camera worker for the request, asks it for a
 * snapshot, and replies with either the image or an error message.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Security.AccessControl;
using System.Drawing.Imaging;

using Lorrara.EVDERIX.Lib;



namespace Lorrara.EVDERIX.Camera.IPVT
{
	[EVDERIXAction(name = "CAPTURAR_IMAGEM")]
	public class ActionCapturarImagem : IHRFAction 
	{  

		public byte[] execute(IHRFDeviceController instanceController, byte[] data)
		{
			HttpWorker camera = new EVDERIXDeviceFactory<HttpWorker>().getDevice (instanceController, data, false);
			IDictionary<string,string> dictionary = new Dictionary<string,string>();

  			camera.CapturaImagem(dictionary);
			// CapturaImagem adds the image key only after a successful capture, so a missing key
			// is the failure signal.
			if(!dictionary.ContainsKey("image"))
			{
				return XMLTools.createErrorResponse("Não foi possível capturar imagem.");
			} 
			else 
			{
				return XMLTools.createSuccessResponse(dictionary, null);
			}
		} 
	}
}
