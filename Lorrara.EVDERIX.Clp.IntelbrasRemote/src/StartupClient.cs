/*
 * At startup, asks the device factory for the instance named
 * ModbusIPIntelbrasRemote.ModbusInstanceName, with the flag false, and discards what it returns.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    public class StartupClient : IHRFStartup
    {
        public void init(IHRFDeviceController instanceController)
        {
            EVDERIXDeviceFactory<ModbusIPIntelbrasRemote> factory = new EVDERIXDeviceFactory<ModbusIPIntelbrasRemote>();
            factory.getDevice(instanceController, ModbusIPIntelbrasRemote.ModbusInstanceName, false);
        }
    }
}
