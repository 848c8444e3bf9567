/*
 * Lets the controller hand itself to each sub-device and obtain that sub-device's registration
 * name.
 */
namespace Lorrara.EVDERIX.Clp.IntelbrasCT3000
{
    public interface ICT3000
    {
        void SetModbus(ModbusIPIntelbrasCT3000 modBus);
        string GetDeviceName();
    }
}
