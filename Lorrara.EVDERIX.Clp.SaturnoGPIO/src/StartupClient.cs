/*
 * At controller startup, requests the device under ModbusSaturnoGPIO.InstanceName from the
 * factory, passing the same false flag that the GET_CONFIG and EXECUTE handlers pass.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.SaturnoGPIO
{
    public class StartupClient : IHRFStartup
    {
        public void init(IHRFDeviceController instanceController)
        {
            // Obtem o driver de hardware para o dispositivo
            EVDERIXDeviceFactory<ModbusSaturnoGPIO> clpConnected = new EVDERIXDeviceFactory<ModbusSaturnoGPIO>();

            ModbusSaturnoGPIO dev = clpConnected.getDevice(instanceController, ModbusSaturnoGPIO.InstanceName, false);
        }
    }
}
