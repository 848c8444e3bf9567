/*
 * When the module starts, requests the HttpWorker instance keyed by ModbusInstanceName from the
 * device factory and discards the result.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.DigitaqWebserver2
{
    public class StartupClient : IHRFStartup
    {
        public void init(IHRFDeviceController instanceController)
        {
            new EVDERIXDeviceFactory<HttpWorker>().getDevice(instanceController, HttpWorker.ModbusInstanceName, false);
        }

    }
}
