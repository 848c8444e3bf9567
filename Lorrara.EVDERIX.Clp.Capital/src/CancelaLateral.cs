/*
 * Defines the side gate registered as CancelaLateral, feeding its own open command and open-status
 * reply into CapitalCancela.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Capital
{
    [EVDERIXDeviceType(DeviceType = "CANCELA")]
    public class CancelaLateral : CapitalCancela
    {
        /// <summary>
        /// Unlike the other gates, this command is nine bytes long after FromHex; no length is
        /// checked, and every hex pair is sent.
        /// </summary>
        public const string ABRE = "23 52 4C 45 41 43 4B 0D 0A";
        public const string FECHA = "23 52 4C 45 00 0D 0A";
        public const string STATUS_ABERTA = "#ERL065";

        #region Methods of IHRFDevice

        [EVDERIXCmdRequestParams()]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCommand()]
        public IDictionary<string, string> abrirCancela()
        {
            return Abrir();
        }

        [EVDERIXCmdRequestParams()]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCommand()]
        public IDictionary<string, string> fecharCancela()
        {
            return Fechar();
        }

        /// <summary>
        /// Wraps GetStatus in a dictionary under "result"; a failed read surfaces as an exception
        /// naming this device.
        /// </summary>
        [EVDERIXCmdRequestParams()]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCommand()]
        public IDictionary<string, string> statusCancela()
        {
            return GetStatusResult();
        }
        #endregion

        public override string GetComandoAbrir()
        {
            return ABRE;
        }
        public override string GetComandoFechar()
        {
            return FECHA;
        }
        public override string GetStatusAberto()
        {
            return STATUS_ABERTA;
        }

        /// <summary>
        /// Used by init as the Devices key and as the DeviceName shown in error messages.
        /// </summary>
        public override string GetDeviceName()
        {
            return "CancelaLateral";
        }
    }
}
