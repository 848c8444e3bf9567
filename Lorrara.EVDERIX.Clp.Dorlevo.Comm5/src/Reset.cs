using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.Dorlevo.Comm5
{
    [EVDERIXDeviceType(DeviceType = "RESET")]
    public class Reset : Comm5
    {
        public override string GetStatus()
        {
            return null;
        }

        public override string GetDeviceName()
        {
            return "Reset";
        }

        [EVDERIXCommand]
        [EVDERIXCmdRequestParams()]
        [EVDERIXCmdResponseParams("result")]
        public IDictionary<string, string> reset()
        {
            var resposta = new Dictionary<string, string>();
            // A fresh Cancela bound to the same gateway is used, so reset runs the same
            // close-with-crush-wait logic and reports its result.
            var cancela = new Cancela();
            cancela.SetModbus(this.ModbusIp);
            resposta.Add("result", cancela.Fechar()["result"]);
            return resposta;
        }
    }
}
