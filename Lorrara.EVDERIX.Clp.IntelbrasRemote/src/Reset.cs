/*
 * Defines the RESET device Reset1, whose reset command calls Fechar on a Cancela, a Cancela2 and a
 * Cancela3 in turn and then reports result OK.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq.Expressions;

namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    [EVDERIXDeviceType(DeviceType = "RESET")]
    public class Reset : IntelbrasRemote
    {
        public override string GetStatus()
        {
            return null;
        }

        public override string GetDeviceName()
        {
            return "Reset1";
        }
        [EVDERIXCommand]
        [EVDERIXCmdResponseParams(new object[] { "result" })]
        [EVDERIXCmdRequestParams(new object[] { })]
        public IDictionary<string, string> reset()
        {
            var cmd = new Dictionary<string, string>();

            var cancela1 = new Cancela();
            var cancela2 = new Cancela2();
            var cancela3 = new Cancela3();

            // Each object is built fresh and given the shared ModbusIp before Fechar; TEMPO_SLEEP
            // separates the three calls, and an exception from any Fechar ends the command before
            // result is set.
            cancela1.SetModbus(ModbusIp);
            cancela1.Fechar();
            System.Threading.Thread.Sleep(TEMPO_SLEEP);

            cancela2.SetModbus(ModbusIp);
            cancela2.Fechar();
            System.Threading.Thread.Sleep(TEMPO_SLEEP);

            cancela3.SetModbus(ModbusIp);
            cancela3.Fechar();

            cmd.Add("result", "OK");

            return cmd;
        }
    }
}
