/*
 * Base for gate devices that share one ModbusPcLink6: subclasses supply an input position for the
 * gate's state, an output position that is pulsed, and a sensor position. A set input bit means
 * open. Opening and closing both pulse the same output and differ only in the state they wait for.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;
using System.Threading;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink6
{
    /// <summary>
    /// Deve ser a implementação no dispositivo específico
    /// </summary>
    public abstract class CancelaImpl : IHRFDevice, IPcLink6
    {
        public enum StatusCancela
        {
            ABERTO = 0,
            FECHADO = 1
        }

        /// <summary>
        /// Assigned by ModbusPcLink6.init through SetModbus; all reads and pulses go through it.
        /// </summary>
        protected ModbusPcLink6 ModbusIp;

        public abstract int GetPosition();
        public abstract int GetPositionSaida();
        public abstract String GetDeviceName();
        public abstract int GetPositionSensor();

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams]
        public IDictionary<String, string> statusCancela()
        {
            return GetStatusResult();
        }

        public void SetModbus(ModbusPcLink6 modBus)
        {
            ModbusIp = modBus;
        }

        public IDictionary<String, string> GetStatusResult()
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();
            try
            {
                ret.Add("result", GetStatus().ToString());
            }
            catch (Exception e)
            {
                // Failures from the read, such as hitting the -1 retry limit, are rethrown with
                // the device name prefixed.
                throw new Exception("Firex não respondeu ao comando de status (" + base.DeviceName + "): " + e.Message);
            }
            return ret;
        }

        public StatusCancela GetStatus()
        {
            // Example: Cancela1 reads input 4, so bit value 16 set in the port value means ABERTO.
            if (ModbusIp.GetStatus(GetPosition()) == StatusSensor.PRESENTE)
                return StatusCancela.ABERTO;
            return StatusCancela.FECHADO;
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams]
        public IDictionary<String, string> abrirCancela()
        {
            IDictionary<String, string> ret = new Dictionary<string, string>
            {
                { "result", "OK" }
            };

            // Up to three attempts, each a 1 s pulse followed by three checks 900 ms apart: about
            // 11.1 s of sleeping before the last check.
            for (int i = 0; i < 3; i++)
            {
                if (GetStatus() == StatusCancela.ABERTO)
                    return ret;

                ModbusIp.DIO_OutBit(this.GetPositionSaida(), 1);
                Thread.Sleep(1000);
                ModbusIp.DIO_OutBit(this.GetPositionSaida(), 0);

                for (int j = 0; j < 3; j++)
                {
                    Thread.Sleep(900);
                    // Opening is confirmed from the sensor position rather than the gate's own
                    // input; Cancela1 uses input 0.
                    if (ModbusIp.GetStatus(this.GetPositionSensor()) == StatusSensor.PRESENTE)
                        return ret;
                }
            }

            // A final check catches a gate that opened after the last poll.
            if (GetStatus() == StatusCancela.ABERTO)
                return ret;

            throw new Exception("cancela não abriu");
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams]
        public IDictionary<String, string> fecharCancela()
        {
            IDictionary<String, string> ret = new Dictionary<string, string>
            {
                { "result", "OK" }
            };

            for (int i = 0; i < 3; i++)
            {
                if (GetStatus() == StatusCancela.FECHADO)
                    return ret;

                ModbusIp.DIO_OutBit(this.GetPositionSaida(), 1);
                Thread.Sleep(1000);
                ModbusIp.DIO_OutBit(this.GetPositionSaida(), 0);

                for (int j = 0; j < 3; j++)
                {
                    Thread.Sleep(900);
                    // Closing is confirmed from the gate's own input instead.
                    if (GetStatus() == StatusCancela.FECHADO)
                        return ret;
                }
            }

            if (GetStatus() == StatusCancela.FECHADO)
                return ret;

            throw new Exception("cancela não fechou");
        }
    }
}
