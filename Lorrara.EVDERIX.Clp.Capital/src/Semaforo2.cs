/*
 * Defines the light registered as Semaforo_2; only its green command, green reply and name differ
 * from the other lights.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Capital
{
    [EVDERIXDeviceType(DeviceType = "SEMAFORO")]
    public class Semaforo2 : CapitalSemaforo
    {
        public const string ABERTO = "23 52 4C 45 12 0D 0A";
        /// <summary>
        /// Matched exactly against the line read after the shared status query.
        /// </summary>
        public const string STATUS_ABERTO = "#ERL018";

        #region Methods of IHRFDevice
        [EVDERIXCmdRequestParams()]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCommand()]
        public IDictionary<string, string> abrirSemaforo()
        {
            return Abrir();
        }
        [EVDERIXCmdRequestParams()]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCommand()]
        public IDictionary<string, string> fecharSemaforo()
        {
            return Fechar();
        }
        /// <summary>
        /// Returns result ABERTO or FECHADO; a read failure throws with Semaforo_2 in the message.
        /// </summary>
        [EVDERIXCmdRequestParams()]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCommand()]
        public IDictionary<string, string> statusSemaforo()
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
        /// <summary>
        /// This name is the device_id the host uses, because init registers the device under it.
        /// </summary>
        public override string GetDeviceName()
        {
            return "Semaforo_2";
        }
    }
}
