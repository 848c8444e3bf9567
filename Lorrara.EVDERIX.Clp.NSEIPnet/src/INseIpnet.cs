/*
 * Contract that ModbusNseIpnet.init uses to find, attach and name devices.
 */
namespace Lorrara.EVDERIX.Clp.NSEIPnet
{
    public interface INseIpnet
    {
        void SetModbus(ModbusNseIpnet modBus);

        string GetDeviceName();
    }
}
