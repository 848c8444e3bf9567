/*
 * Lets init hand each discovered device the shared driver and read its registration name.
 */
namespace Lorrara.EVDERIX.Clp.Saturno.Interfaces
{
    public interface ISaturno
    {
        void SetModbus(ModbusIPSaturno modbusIp);
        string GetDeviceName();
    }
}
