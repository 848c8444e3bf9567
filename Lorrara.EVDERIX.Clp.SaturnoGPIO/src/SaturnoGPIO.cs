/*
 * Lets ModbusSaturnoGPIO.init wire each device it finds: SetModbus stores the shared bus in
 * ModbusIp, and GetDeviceName supplies the registration key.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.SaturnoGPIO
{
    public interface ISaturnoGPIO
    {
        void SetModbus(ModbusSaturnoGPIO modBus);
        string GetDeviceName();
    }

    public abstract class SaturnoGPIO : IHRFDevice, IEvderixStatus, ISaturnoGPIO
    {
        protected ModbusSaturnoGPIO ModbusIp;

        public abstract string GetDeviceName();
        public abstract string GetStatus();

        public virtual void SetModbus(ModbusSaturnoGPIO modbusIp)
        {
            ModbusIp = modbusIp;
        }
    }
}
