using TBR.PCLINK7;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink7
{
    /// <summary>
    /// Contract for a device to receive its Modbus link and report the name it is known by in the
    /// application.
    /// </summary>
    public interface IPcLink7
    {
        /// <summary>
        /// Set Modbus to communication with device.
        /// </summary>
        /// <param name="modBus">Modbus Object.</param>
        void SetModbus(ModbusPcLink7 modBus);
        /// <summary>
        /// Get device name into the application.
        /// </summary>
        string GetDeviceName();
    }
}
