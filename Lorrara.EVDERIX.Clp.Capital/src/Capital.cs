/*
 * Base of the gate, light, sensor and reset devices: it holds the shared ModbusIpCapital injected
 * by SetModbus and turns a subclass GetStatus reading into a result dictionary.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Capital
{
    public abstract class Capital : IHRFDevice, IEvderixStatus, ICapital
    {
        /// <summary>
        /// Pause in milliseconds that ModbusIpCapital.GetStatus waits before each read.
        /// </summary>
        public const int TEMPO_SLEEP = 350;

        protected ModbusIpCapital ModbusIp;

        public abstract string GetStatus ();

        public abstract string GetDeviceName ();

        #region Methods of ICapital

        public void SetModbus(ModbusIpCapital modbusIp)
        {
            ModbusIp = modbusIp;
        }

        #endregion

        public IDictionary<string, string> GetStatusResult()
        {
            IDictionary<string, string> result = new Dictionary<string, string>();

            try
            {
                result.Add("result", GetStatus ());
            }
            catch (Exception ex)
            {
                // Rewraps any failure with the device name, which init set from GetDeviceName;
                // only the original message text is kept.
                throw new Exception("CLP não respondeu ao comando de status (" + DeviceName + "): " + ex.Message);
            }
            return result;
        }
    }
}
