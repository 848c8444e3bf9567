/*
 * Base for bus-attached devices: ModbusIp stays null until ModbusNseIpnet.init calls SetModbus, so
 * commands run before that throw NullReferenceException.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.NSEIPnet
{
    public abstract class NseIpnet : IHRFDevice, IEvderixStatus, INseIpnet
    {
        protected ModbusNseIpnet ModbusIp;

        public abstract string GetDeviceName();

        public abstract string GetStatus();

        public virtual void SetModbus(ModbusNseIpnet modbusIp)
        {
            ModbusIp = modbusIp;
        }
    }
}
