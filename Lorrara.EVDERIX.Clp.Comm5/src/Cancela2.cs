/*
 * Defines the device named Cancela2, with fixed positions of output 4, closed input 7, open input
 * 8 and crush input 6. Its three EVDERIX commands forward to the shared Comm5Cancela open, close
 * and status logic.
 */
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;
using static Lorrara.EVDERIX.Lib.Converters;

namespace Lorrara.EVDERIX.Clp.Comm5
{
    [EVDERIXDeviceType(DeviceType = "CANCELA")]
    public class Cancela2 : Comm5Cancela
    {
        /// <summary>
        /// AlterarCancela pulses this output only when Config.SaidaCancela2 is empty; a configured
        /// number takes its place.
        /// </summary>
        public override int GetPosicaoSaida() { return 4; }
        public override int GetPosicaoLeituraFechada() { return 7; }
        public override int GetPosicaoLeituraAberta() { return 8; }
        public override int GetPosicaoSensorEsmagamento() { return 6; }
        /// <summary>
        /// The name must be exactly Cancela2. GetPosicaoParametro matches it to pick the Cancela2
        /// Config fields, and init registers the device under it, so execute finds it by this
        /// device_id.
        /// </summary>
        public override string GetDeviceName() { return "Cancela2"; }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public IDictionary<string, string> abrirCancela()
        {
            return Abrir();
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public IDictionary<string, string> fecharCancela()
        {
            return Fechar();
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public IDictionary<string, string> statusCancela()
        {
            return GetStatusResult();
        }
    }
}
