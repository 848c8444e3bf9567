/*
 * Base for the devices on the controller: keeps the shared driver that init passes in through
 * SetModbus, and every status and command call uses it.
 */
using Lorrara.EVDERIX.Clp.Saturno.Interfaces;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Saturno.Interfaces
{
    public abstract class Saturno : IHRFDevice, IEvderixStatus, ISaturno
    {
        protected ModbusIPSaturno ModbusIp = null;

        public abstract string GetStatus();

        public abstract string GetDeviceName();

        public void SetModbus(ModbusIPSaturno modbusIp)
        {
            ModbusIp = modbusIp;
        }
    }
}
