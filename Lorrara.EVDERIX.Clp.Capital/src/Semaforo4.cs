using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.Capital
{
    /// <summary>
    /// Traffic light exposed to the host as type SEMAFORO; open means switching it to green.
    /// </summary>
    [EVDERIXDeviceType(DeviceType = "SEMAFORO")]
    public class Semaforo4 : CapitalSemaforo
    {
        /// <summary>
        /// Command that turns this light green, sent as bytes once the spaces are removed.
        /// </summary>
        public const string ABERTO = "23 52 4C 45 24 0D 0A";
        /// <summary>
        /// Reply line that means green; any other reply is reported as closed.
        /// </summary>
        public const string STATUS_ABERTO = "#ERL036";

        #region Methods of IHRFDevice

        #region abrirSemaforo
        [EVDERIXCmdRequestParams()]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCommand()]
        public IDictionary<string, string> abrirSemaforo ()
        {
            return Abrir();
        }
        #endregion

        #region fecharSemaforo
        [EVDERIXCmdRequestParams()]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCommand()]
        public IDictionary<string, string> fecharSemaforo ()
        {
            return Fechar();
        }
        #endregion

        #region statusSemaforo
        [EVDERIXCmdRequestParams()]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCommand()]
        public IDictionary<string, string> statusSemaforo ()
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
        /// <summary>
        /// Registration key in ModbusIpCapital.Devices; two devices with the same name would
        /// replace each other.
        /// </summary>
        public override string GetDeviceName()
        {
            return "Semaforo_4";
        }
    }
}
