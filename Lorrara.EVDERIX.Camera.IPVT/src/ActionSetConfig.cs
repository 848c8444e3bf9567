/*
 * Handles SET_CONFIG. It applies the XML parameters to the camera worker, saves the configuration,
 * and then replies with an OK status.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Runtime;
using System.Security.AccessControl;

using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Camera.IPVT
{	 
	[EVDERIXAction(name = "SET_CONFIG")]
	public class ActionSetConfig : IHRFAction 
	{
		public byte[] execute(IHRFDeviceController instanceController, byte[] data)
		{
			HttpWorker camera = new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, data, true);
			camera.setConfig(data);
			// Stores the raw request bytes rather than the parsed Config, keyed by module id and
			// device name.
			ConfigTools.SaveConfig (new ModuleID().getId (), camera.DeviceName, data);

			Dictionary<string,string> dictionary = new Dictionary<string,string> ();
			dictionary ["status"] = "OK";
			return XMLTools.createSuccessResponse (dictionary, null);
		}
	}
}
