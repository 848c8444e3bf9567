/*
 * Declares a startup hook whose init method receives the device controller.
 */
namespace Lorrara.EVDERIX.Lib
{
    public interface IHRFStartup
    {
        void init(IHRFDeviceController instanceController);
    }
}
