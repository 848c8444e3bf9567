using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;
using static Lorrara.EVDERIX.Lib.Converters;
using System.Threading;

namespace Lorrara.EVDERIX.Clp.Comm5
{
    /// <summary>
    /// Closes both barriers, one after the other.
    /// </summary>
    [EVDERIXDeviceType(DeviceType = "RESET")]
    public class Reset : Comm5
    {
        /// <summary>
        /// No readable state; returns null.
        /// </summary>
        public override string GetStatus()
        {
            return null;
        }

        public override string GetDeviceName()
        {
            return "Reset1";
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public IDictionary<string, string> reset()
        {
            var parms = new Dictionary<string, string>();

            // New instances that share this device's connection; the registered barrier devices
            // are not used.
            var cancela = new Cancela();
            var cancela2 = new Cancela2();
            cancela.SetModbus(this.ModbusIp);
            // Each Fechar may wait up to about 600 s on its crush sensor. The first result that
            // is not "OK" is reported.
            var fechou = cancela.Fechar();
            Thread.Sleep(TEMPO_SLEEP);
            cancela2.SetModbus(this.ModbusIp);
            var fechou2 = cancela2.Fechar();
            parms.Add("result", fechou["result"] != "OK" ? fechou["result"] : fechou2["result"]);
            return parms;
        }
    }
}
