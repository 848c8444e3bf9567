/*
 * Defines the gate device registered as Cancela1, which plugs its own open command and expected
 * open-status reply into the CapitalCancela send-and-compare logic.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Capital
{
    [EVDERIXDeviceType(DeviceType = "CANCELA")]
    public class Cancela : CapitalCancela
    {
        /// <summary>
        /// Sent as-is by Abrir; WriteFromHexReadReturn strips the spaces and FromHex turns each
        /// pair into one byte, giving seven bytes.
        /// </summary>
        public const string ABRE = "23 52 4C 45 11 0D 0A";
        public const string FECHA = "23 52 4C 45 00 0D 0A";
        /// <summary>
        /// GetStatus reports ABERTO only when the reply line equals this text exactly.
        /// </summary>
        public const string STATUS_ABERTA = "#ERL016";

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

        /// <summary>
        /// Key under which ModbusIpCapital.init registers this device, and therefore the device_id
        /// the host must send.
        /// </summary>
        public override string GetDeviceName()
        {
            return "Cancela1";
        }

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
    }
}
