/*
 * Defines a device contract: take a Modbus IP link, report its name.
 */
namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    public interface IIntelbrasRemote
    {
        void SetModbus(ModbusIPIntelbrasRemote modbusIp);
        string GetDeviceName();
    }
}
