/*
 * At startup, asks the device factory for the controller registered under the fixed name
 * CLPCT3000, passing false as the flag.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.IntelbrasCT3000
{
    public class StartupClient : IHRFStartup
    {
        public void init(IHRFDeviceController instanceController)
        {
            EVDERIXDeviceFactory<ModbusIPIntelbrasCT3000> lFactory = new EVDERIXDeviceFactory<ModbusIPIntelbrasCT3000>();
            lFactory.getDevice(instanceController, ModbusIPIntelbrasCT3000.ModbusInstanceName, false);
        }
    }
}
