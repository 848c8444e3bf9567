/*
 * When the host starts, requests from the device factory the ModbusPcLink7 instance for the
 * default config id, InstanceName.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink7
{
    public class StartupClient : IHRFStartup
    {
        public void init(IHRFDeviceController instanceController)
        {
            new EVDERIXDeviceFactory<ModbusPcLink7>().getDevice(instanceController, ModbusPcLink7.InstanceName, false);
        }
    }
}
