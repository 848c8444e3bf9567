/*
 * Defines the light registered as Semaforo_3 by supplying CapitalSemaforo with its own green
 * command and green reply.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Capital
{
    [EVDERIXDeviceType(DeviceType = "SEMAFORO")]
    public class Semaforo3 : CapitalSemaforo
    {
        /// <summary>
        /// Same bytes as the Cancela2 open command; Abrir sends them and returns OK without
        /// inspecting the reply.
        /// </summary>
        public const string ABERTO = "23 52 4C 45 28 0D 0A";
        /// <summary>
        /// Compared verbatim with the status reply line.
        /// </summary>
        public const string STATUS_ABERTO = "#ERL040";

        #region Methods of IHRFDevice
        /// <summary>
        /// The host must send the exact action name abrirSemaforo, since execute looks methods up
        /// by name with GetMethod, which is case-sensitive.
        /// </summary>
        [EVDERIXCmdRequestParams()]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCommand()]
        public IDictionary<string, string> abrirSemaforo ()
        {
            return Abrir();
        }
        [EVDERIXCmdRequestParams()]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCommand()]
        public IDictionary<string, string> fecharSemaforo ()
        {
            return Fechar();
        }
        [EVDERIXCmdRequestParams()]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCommand()]
        public IDictionary<string, string> statusSemaforo ()
        {
            return GetStatusResult();
        }
        #endregion

        public override string GetComandoVerde()
        {
            return ABERTO;
        }
        public override string GetStatusVerde()
        {
            return STATUS_ABERTO;
        }
        public override string GetDeviceName()
        {
            return "Semaforo_3";
        }
    }
}
