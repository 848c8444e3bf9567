/*
 * Declares an action that takes a device controller and a byte payload and returns a byte result.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX
{
    public interface IHRFAction
    {
        byte[] execute(IHRFDeviceController instanceController, byte[] data);
    }
}
