/*
 * ModbusPcLink6.init discovers child devices through this interface and hands them the shared
 * connection.
 */
namespace Lorrara.EVDERIX.Clp.ToledoPcLink6
{
    public enum StatusSensor
    {
        AUSENTE = 0,
        PRESENTE = 1
    }

    public interface IPcLink6
    {
        void SetModbus(ModbusPcLink6 modBus);
        string GetDeviceName();
    }
}
