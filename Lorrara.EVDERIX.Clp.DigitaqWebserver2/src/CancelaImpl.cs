/*
 * Base for the Cancela devices. Each subclass supplies Abrir, Fechar and GetStatus for one relay,
 * and this class turns them into the framework commands abrirCancela, fecharCancela and
 * statusCancela. HttpWorker.init creates every concrete subclass and calls SetModbus before
 * registering it, so ModbusIP is set before any command runs.
 */
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.DigitaqWebserver2
{
    /// <summary>
    /// HttpWorker.init finds devices by this interface's full name, and registers each non-abstract
    /// implementer that is also an IHRFDevice.
    /// </summary>
    public interface DigitaqWebserver2
    {
        void SetModbus(HttpWorker modBus);
        string GetDeviceName();
    }

    public abstract class CancelaImpl : IHRFDevice, DigitaqWebserver2
    {
        protected HttpWorker ModbusIP;
        public abstract void Abrir();
        public abstract void Fechar();
        public abstract StatusCancela GetStatus();

        public enum StatusCancela
        {
            FECHADO = 0, ABERTO = 1, INDEFINIDO = 2
        }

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
        public Dictionary<string, string> abrirCancela()
        {
            try
            {
                // Checks the relay first and switches only when it is not ABERTO, so an INDEFINIDO
                // status also leads to Abrir.
                if (GetStatus() != StatusCancela.ABERTO)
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
        public Dictionary<string, string> fecharCancela()
        {
            try
            {
                // The same check-then-switch rule applies here: any status but FECHADO, including
                // INDEFINIDO, calls Fechar.
                if (GetStatus() != StatusCancela.FECHADO)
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
        public Dictionary<string, string> statusCancela()
        {
            try
            {
                // The reply is the enum member's name, for example FECHADO.
                return new Dictionary<string, string> { { "result", GetStatus().ToString() } };
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
