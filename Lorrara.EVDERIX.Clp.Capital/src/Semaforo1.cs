/*
 * Defines the light registered as Semaforo_1, giving CapitalSemaforo its green command and the
 * status reply that means green.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Capital
{
    [EVDERIXDeviceType(DeviceType="SEMAFORO")]
    public class Semaforo1 : CapitalSemaforo
    {
        /// <summary>
        /// Same bytes as the Cancela1 open command; FromHex turns them into seven bytes after the
        /// spaces are stripped.
        /// </summary>
        public const string ABERTO = "23 52 4C 45 11 0D 0A";
        /// <summary>
        /// GetStatus yields ABERTO only when the reply equals this exactly; every other line yields
        /// FECHADO.
        /// </summary>
        public const string STATUS_ABERTO = "#ERL017";

        #region Methods of IHRFDevice

        #region abrirSemaforo
        /// <summary>
        /// Reached when the host sends action abrirSemaforo for device Semaforo_1; the
        /// EVDERIXCommand attribute is what lets execute invoke it.
        /// </summary>
        [EVDERIXCmdRequestParams()]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCommand()]
        public IDictionary<string, string> abrirSemaforo()
        {
            return Abrir();
        }
        #endregion

        #region fecharSemaforo
        [EVDERIXCmdRequestParams()]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCommand()]
        public IDictionary<string, string> fecharSemaforo()
        {
           return Fechar();
        }
        #endregion

        #region statusSemaforo
        [EVDERIXCmdRequestParams()]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCommand()]
        public IDictionary<string, string> statusSemaforo()
        {
            return GetStatusResult();
        }
        #endregion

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
            return "Semaforo_1";
        }
    }
}
