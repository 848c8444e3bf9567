/*
 * Action GET_CONFIG fetches the Worker from the factory and returns its getConfig XML response
 * unchanged.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Cancela.ToledoPcLink6
{
	[EVDERIXActionAttribute(name = "GET_CONFIG")]
	public class ActionGetConfig : IHRFAction
	{
		public byte[] execute(IHRFDeviceController instanceController, byte[] data)
		{
			return new EVDERIXDeviceFactory<Worker>().getDevice(instanceController, data).getConfig();
		}
	}
}
