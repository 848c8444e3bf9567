/*
 * Declares the string accessors getId, getNome and getDeviceType.
 */
namespace Lorrara.EVDERIX.Lib
{
    public interface IModuleID
    {
        string getId();
        string getNome();
        string getDeviceType();
    }
}
