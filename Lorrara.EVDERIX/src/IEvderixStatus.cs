/*
 * Declares a contract for an object that reports its status as a string.
 */
namespace Lorrara.EVDERIX
{
    public interface IEvderixStatus
    {
        string GetStatus();
    }
}
