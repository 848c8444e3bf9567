/*
 * Registers a CANCELA device named "Cancela1" with default output 1. Its three commands delegate
 * to the shared open, close and status logic of IntelbrasRemoteCancela, and each answers under
 * "result".
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    [EVDERIXDeviceType(DeviceType = "CANCELA")]
    public class Cancela : IntelbrasRemoteCancela
    {
        /// <summary>
        /// AlterarCancela uses this output only when GetParametros finds no saidaCancela1 value.
        /// </summary>
        public override int GetPosicaoSaida()
        {
            return 1;
        }

        public override string GetDeviceName()
        {
            // This exact name is what GetParametros matches to pick the saidaCancela1 and
            // sensor…Cancela1 settings.
            return "Cancela1";
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public IDictionary<String, String> abrirCancela()
        {
            return Abrir();
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public IDictionary<String, String> fecharCancela()
        {
            return Fechar();
        }

        [EVDERIXCommand()]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public IDictionary<String, String> statusCancela()
        {
            return GetStatusResult();
        }
    }
}
