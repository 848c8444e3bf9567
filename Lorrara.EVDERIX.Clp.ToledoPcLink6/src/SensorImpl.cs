/*
 * Base for sensor devices: each subclass names an input position, and the statusSensor command
 * returns that bit's state, PRESENTE or AUSENTE, read through the shared ModbusPcLink6.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink6
{
    /// <summary>
    /// Deve ser a implementação no dispositivo específico
    /// </summary>
    public abstract class SensorImpl : IHRFDevice, IPcLink6
    {
        /// <summary>
        /// Set by ModbusPcLink6.init through SetModbus before any command can run.
        /// </summary>
        protected ModbusPcLink6 ModbusIp;

        public abstract int GetPosition();
        public abstract String GetDeviceName();

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams]
        public IDictionary<String, String> statusSensor()
        {
            return GetStatusResult();
        }

        public void SetModbus(ModbusPcLink6 modBus)
        {
            ModbusIp = modBus;
        }

        public IDictionary<String, string> GetStatusResult()
        {
            var ret = new Dictionary<String, string>();
            try
            {
                ret.Add("result", GetStatus());
            }
            catch(Exception ex)
            {
                // Failures from the port read, such as the retry limit on a -1 result, are
                // rethrown with the device name added.
                throw new Exception("Firex não respondeu ao comando de status (" + base.DeviceName + "): " + ex.Message);
            }
            return ret;
        }

        public string GetStatus()
        {
            return ModbusIp.GetStatus(GetPosition()).ToString();
        }
    }
}
