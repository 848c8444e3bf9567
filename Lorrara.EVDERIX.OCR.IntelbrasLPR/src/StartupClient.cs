/*
 * At startup, passes the controller to the SmartWorker device factory so that it can initialize
 * the devices.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.OCR.IntelbrasLPR
{
    public class StartupClient : IHRFStartup
    {
        public void init(IHRFDeviceController instanceController)
        {
            var factory = new EVDERIXDeviceFactory<SmartWorker>();
            factory.initDevices(instanceController);
        }

    }
}
