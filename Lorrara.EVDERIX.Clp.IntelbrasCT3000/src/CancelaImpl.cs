/*
 * Base for the barrier devices. Each subclass supplies open, close and status for one door, and
 * this class exposes them as commands that first make sure the shared controller is initialized
 * and logged in. Open and close act only when the barrier is not already in the target state. On
 * any failure the controller is logged out, which also forces a full re-initialization on the next
 * command, and the exception is rethrown.
 */
using System;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.IntelbrasCT3000
{
    public abstract class CancelaImpl : IHRFDevice, ICT3000
    {
        #region CONSTANTS

        #endregion

        #region ENUM
        public enum StatusCancela
        { FECHADO, ABERTO, INDEFINIDO }
        #endregion

        #region PRIVATE VARIABLES

        /// <summary>
        /// Shared controller, set by SetModbus when the controller registers its sub-devices; every
        /// command here goes through it.
        /// </summary>
        protected ModbusIPIntelbrasCT3000 ModbusIP;

        #endregion



        public abstract void Abrir();
        public abstract void Fechar();
        public abstract StatusCancela GetStatus();

        public string GetDeviceName()
        {
            // The class name, such as Cancela2, becomes the device id under which the controller
            // registers this instance and which execute requests must use.
            return GetType().Name;
        }

        public void SetModbus(ModbusIPIntelbrasCT3000 modBusIp)
        {
            ModbusIP = modBusIp;
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams]
        public Dictionary<string, string> abrirCancela()
        {
            try
            {
                ModbusIP.Inicializa();
                ModbusIP.Login();

                // An INDEFINIDO status still leads to Abrir, since only ABERTO skips the command.
                if (GetStatus() != StatusCancela.ABERTO)
                {
                    Abrir();
                }
                
                return new Dictionary<string, string> { { "result", "OK" } };
            }
            catch (Exception)
            {
                ModbusIP.Logout();
                throw;
            }
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams]
        public Dictionary<string, string> fecharCancela()
        {
            try
            {
                ModbusIP.Inicializa();
                ModbusIP.Login();
                if (GetStatus() != StatusCancela.FECHADO)
                {
                    Fechar();
                }

                return new Dictionary<string, string> { { "result", "OK" } };
            }
            catch (Exception)
            {
                ModbusIP.Logout();
                throw;
            }
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams]
        public Dictionary<string, string> statusCancela()
        {
            try
            {
                ModbusIP.Inicializa();
                ModbusIP.Login();
                return new Dictionary<string, string> { { "result", GetStatus().ToString() } };
            }
            catch (Exception)
            {
                ModbusIP.Logout();
                throw;
            }
        }
    }
}
