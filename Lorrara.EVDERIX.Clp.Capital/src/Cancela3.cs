/*
 * Supplies the open command, open-status reply and name that turn the shared CapitalCancela
 * send-and-compare logic into the gate registered as Cancela3.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Capital
{
    /// <summary>
    /// Gate device exposed to the host as type CANCELA; its open, close and status commands are the
    /// methods marked EVDERIXCommand.
    /// </summary>
    [EVDERIXDeviceType(DeviceType = "CANCELA")]
    public class Cancela3 : CapitalCancela
    {
        /// <summary>
        /// Converted by FromHex into seven bytes after spaces are stripped; the reply read back is
        /// not inspected, so abrirCancela answers OK unless the write or read throws.
        /// </summary>
        public const string ABRE = "23 52 4C 45 39 0D 0A";
        public const string FECHA = "23 52 4C 45 00 0D 0A";
        /// <summary>
        /// Status is ABERTO only on an exact match with this line.
        /// </summary>
        public const string STATUS_ABERTA = "#ERL048";

        #region Methods of IHRFDevice

        /// <summary>
        /// Invoked by reflection when the host sends action abrirCancela; the name must match
        /// exactly because execute looks it up with GetMethod.
        /// </summary>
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
        public IDictionary<string, string> fecharCancela ()
        {
            return Fechar();
        }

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

        public override string GetDeviceName()
        {
            return "Cancela3";
        }
    }
}
