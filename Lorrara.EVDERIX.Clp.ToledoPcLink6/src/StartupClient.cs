/*
 * At startup, asks the device factory for the ModbusPcLink6 instance keyed by InstanceName and
 * discards the returned device.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink6
{
    public class StartupClient : IHRFStartup
    {
        public void init(IHRFDeviceController instanceController)
        {
            EVDERIXDeviceFactory<ModbusPcLink6> deviceFactory = new EVDERIXDeviceFactory<ModbusPcLink6>();
            deviceFactory.getDevice(instanceController, ModbusPcLink6.InstanceName, false);
        }
    }
}
