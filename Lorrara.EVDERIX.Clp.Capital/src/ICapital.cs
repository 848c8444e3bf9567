/*
 * Lets ModbusIpCapital.init inject itself and register each device by name.
 */
namespace Lorrara.EVDERIX.Clp.Capital
{
    public interface ICapital
    {
        void SetModbus(ModbusIpCapital modbusIp);
        string GetDeviceName();
    }
}
