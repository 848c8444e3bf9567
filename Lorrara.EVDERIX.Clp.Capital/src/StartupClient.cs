/*
 * At startup, requests from the factory the ModbusIpCapital named CLPCapital; the returned
 * instance is not kept here.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Capital
{
    public class StartupClient : IHRFStartup
    {
        public void init(IHRFDeviceController instanceController)
        {
            EVDERIXDeviceFactory<ModbusIpCapital> factory = new EVDERIXDeviceFactory<ModbusIpCapital>();

            ModbusIpCapital modbusIpCapital = factory.getDevice(instanceController, ModbusIpCapital.ModbusInstanceName, false);
        }
    }
}
