/*
 * Defines the contract the gateway uses to discover and wire devices, and a base class that holds
 * the shared gateway and turns a device's status string into a command reply. SetModbus must run
 * before any bus method, since ModbusIp is null until then.
 */
using System;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.Dorlevo.Comm5
{
    public interface IComm5
    {
        void SetModbus(ModbusIPComm5 modbusIp);
        string GetDeviceName();
    }

    public abstract class Comm5 : IHRFDevice, IEvderixStatus, IComm5
    {
        /// <summary>
        /// Milliseconds. Used as the output pulse length and as the poll interval of the crush
        /// sensor in Comm5Cancela.
        /// </summary>
        public const int TEMPO_SLEEP = 1000;
        protected ModbusIPComm5 ModbusIp;

        public abstract string GetStatus();

        public abstract string GetDeviceName();

        public virtual void SetModbus(ModbusIPComm5 modbusIp)
        {
            this.ModbusIp = modbusIp;
        }

        public IDictionary<string, string> GetStatusResult()
        {
            try
            {
                // A failure to connect here escapes unwrapped; only errors from GetStatus get the
                // device name added. Subclass GetStatus methods connect and disconnect again, so
                // the socket is already closed when this finally runs.
                ModbusIp.BusConnect();
                var retorno = new Dictionary<string, string>();
                try
                {
                    retorno.Add("result", GetStatus());
                }
                catch (Exception e)
                {
                    throw new Exception("CLP não respondeu ao comando de status (" + this.DeviceName + "): " + e.Message);
                }

                return retorno;
            }
            finally
            {
                ModbusIp.BusDisconnect();
            }
        }
    }
}
