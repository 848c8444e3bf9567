/*
 * At startup, requests the ModbusIp named HIDIO605 from the factory and discards the returned
 * instance.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.HI.DIO605
{
	public class StartupClient : Lib.IHRFStartup
	{
		public void init(IHRFDeviceController instanceController)
		{
			new EVDERIXDeviceFactory<ModbusIp>().getDevice(instanceController, ModbusIp.ModbusInstanceName, false);
		}
	}
}
