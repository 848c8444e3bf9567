/*
 * Base for the Semaforo devices, mirroring CancelaImpl. Subclasses supply Abrir, Fechar and
 * GetStatus for one relay, and this class exposes them as the commands abrirSemaforo,
 * fecharSemaforo and statusSemaforo. HttpWorker.init sets ModbusIP through SetModbus before
 * registering each subclass under GetDeviceName.
 */
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.DigitaqWebserver2
{
    public abstract class SemaforoImpl : IHRFDevice, DigitaqWebserver2
    {
        protected HttpWorker ModbusIP;
        public abstract void Abrir();
        public abstract void Fechar();
        public abstract StatusSemaforo GetStatus();

        public enum StatusSemaforo
        {
            FECHADO = 0, ABERTO = 1, INDEFINIDO = 2
        }

        /// <summary>
        /// The class name doubles as the device_id in EXECUTE requests.
        /// </summary>
        public string GetDeviceName()
        {
            return GetType().Name;
        }

        public void SetModbus(HttpWorker modBusIp)
        {
            ModbusIP = modBusIp;
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public Dictionary<string, string> abrirSemaforo()
        {
            try
            {
                // Switches only when the relay is not already ABERTO. For Semaforo5 to 8 with no
                // relay set, the status is INDEFINIDO and Abrir sends nothing, yet the command
                // returns OK.
                if (GetStatus() != StatusSemaforo.ABERTO)
                    Abrir();

                return new Dictionary<string, string> { { "result", "OK" } };
            }
            catch (Exception)
            {
                throw;
            }
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public Dictionary<string, string> fecharSemaforo()
        {
            try
            {
                // Any status but FECHADO, including INDEFINIDO, calls Fechar.
                if (GetStatus() != StatusSemaforo.FECHADO)
                    Fechar();
                return new Dictionary<string, string> { { "result", "OK" } };
            }
            catch (Exception)
            {
                throw;
            }
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public Dictionary<string, string> statusSemaforo()
        {
            try
            {
                // The reply is the enum member's name, for example ABERTO.
                return new Dictionary<string, string> { { "result", GetStatus().ToString() } };
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
