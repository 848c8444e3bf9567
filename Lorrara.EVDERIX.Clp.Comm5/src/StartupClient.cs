/*
 * At startup, fetches the ModbusIPComm5 device for the fixed config id CLPComm5 from the factory.
 * The returned object is not kept.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Comm5
{
    public class StartupClient : IHRFStartup
    {
        public void init(IHRFDeviceController instanceController)
        {
            var factory = new EVDERIXDeviceFactory<ModbusIPComm5>();
            var modbusIPComm5 = factory.getDevice(instanceController, ModbusIPComm5.ModbusInstanceName);
        }
    }
}
