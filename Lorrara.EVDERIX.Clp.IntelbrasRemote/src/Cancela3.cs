/*
 * Registers a third CANCELA device, named "Cancela3", with default output 3. Its open, close and
 * status commands delegate to the shared barrier logic of IntelbrasRemoteCancela.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    [EVDERIXDeviceType(DeviceType = "CANCELA")]
    public class Cancela3 : IntelbrasRemoteCancela
    {
        public override int GetPosicaoSaida()
        {
            // AlterarCancela uses this output only when saidaCancela3 is empty in the
            // configuration.
            return 3;
        }

        public override string GetDeviceName()
        {
            // GetParametros matches this exact name to read saidaCancela3 and the Cancela3 sensor
            // settings.
            return "Cancela3";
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
