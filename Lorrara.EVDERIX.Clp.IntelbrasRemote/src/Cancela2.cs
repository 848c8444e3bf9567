/*
 * Registers a second CANCELA device, named "Cancela2", with default output 2. Its open, close and
 * status commands delegate to the shared barrier logic of IntelbrasRemoteCancela.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    [EVDERIXDeviceType(DeviceType = "CANCELA")]
    public class Cancela2 : IntelbrasRemoteCancela
    {
        public override int GetPosicaoSaida()
        {
            // AlterarCancela uses this output only when saidaCancela2 is empty in the
            // configuration.
            return 2;
        }

        public override string GetDeviceName()
        {
            // GetParametros matches this exact name to read saidaCancela2 and the Cancela2 sensor
            // settings.
            return "Cancela2";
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
