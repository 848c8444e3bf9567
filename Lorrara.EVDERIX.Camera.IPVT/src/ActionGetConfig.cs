/*
 * Handles GET_CONFIG by getting the camera worker for the request and returning the XML response
 * that its getConfig builds.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Camera.IPVT
{
	[EVDERIXAction(name = "GET_CONFIG")]
	public class ActionGetConfig : IHRFAction
	{
		public byte[] execute(IHRFDeviceController instanceController, byte[] data)
		{  
			HttpWorker camera = new EVDERIXDeviceFactory<HttpWorker>().getDevice (instanceController, data, false);
			return camera.getConfig ();
		}
	}
}
