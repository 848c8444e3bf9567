/*
 * Registers the barrier device under the name "Cancela1" and exposes three commands that Execute
 * can call by method name. Each one delegates to SaturnoCancela and returns a map whose "result"
 * key holds the outcome.
 */
using Lorrara.EVDERIX.Clp.Saturno.Interfaces;
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.Saturno.Cancelas
{
    [EVDERIXDeviceType(DeviceType = "CANCELA")]
    public class Cancela1 : SaturnoCancela
    {
        public override string GetDeviceName()
        {
            return "Cancela1";
        }

        /// <summary>
        /// The EVDERIXCommand attribute is what lets Execute invoke this method; without it the
        /// call is rejected.
        /// </summary>
        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public IDictionary<string, string> abrirCancela()
        {
            return this.Abrir();
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public IDictionary<string, string> fecharCancela()
        {
            return this.Fechar();
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public IDictionary<string, string> statusCancela()
        {
            return this.GetStatusCancela();
        }
    }
}
