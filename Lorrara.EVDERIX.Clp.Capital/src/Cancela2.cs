/*
 * Defines the gate device registered as Cancela2; it differs from the other CANCELA types only in
 * its open command, the open-status reply it expects and its name.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Capital
{
    [EVDERIXDeviceType(DeviceType = "CANCELA")]
    public class Cancela2 : CapitalCancela
    {
        /// <summary>
        /// Handed to CapitalCancela.Abrir through GetComandoAbrir; spaces are removed before
        /// conversion, so each pair becomes one byte.
        /// </summary>
        public const string ABRE = "23 52 4C 45 28 0D 0A";
        public const string FECHA = "23 52 4C 45 00 0D 0A";
        /// <summary>
        /// Compared verbatim with the line read after the status query; any other reply yields
        /// FECHADO.
        /// </summary>
        public const string STATUS_ABERTA = "#ERL032";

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
        /// The host addresses this device by this name, since init stores it in Devices under it.
        /// </summary>
        public override string GetDeviceName()
        {
            return "Cancela2";
        }
    }
}
