/*
 * Writes a text message to an indoor display on the PCLink7 MCA. The EscreveDisplay command in
 * JornalIndoorImpl connects through the shared ModbusPcLink7 and hands the write to DisplayA or
 * DisplayB, each of which calls the connector method for its own display.
 */
using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;
using TBR.PCLINK7;
using TBR.PCLINK7.Enums;

namespace Lorrara.EVDERIX.Clp.ToledoPcLink7
{
    public abstract class JornalIndoorImpl : IHRFDevice, IPcLink7
    {
        protected ModbusPcLink7 ModbusIp;

        public abstract int EscreveNoDisplay(MCAConnector mcaConnector, string ipMca, string mensagem);

        public string GetDeviceName()
        {
            return GetType().Name;
        }

        public void SetModbus(ModbusPcLink7 modBus)
        {
            ModbusIp = modBus;
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams("mensagem")]
        public Dictionary<string, string> EscreveDisplay(Dictionary<string, string> dictionary)
        {
            ModbusIp.Conectar();
            // The mensagem parameter is required; a request without it fails on the dictionary
            // lookup before anything is written.
            var status = EscreveNoDisplay(ModbusIp.McaConnector, ModbusIp.Config.Ip, dictionary["mensagem"]);
            // Only 1 means success. Other codes are turned into text by
            // ModbusPcLink7.GetStatusStr; for example, 3 becomes MCA_NAO_ADICIONADO.
            if (status != 1)
                throw new Exception(string.Format("Erro ao escrever no {0}, retorno PCLink7: {1}", GetDeviceName(), ModbusIp.GetStatusStr(status)));
            return new Dictionary<string, string> { { "result", "OK" } };
        }
    }
}

namespace Lorrara.EVDERIX.Clp.ToledoPcLink7.Dispositivos
{
    [EVDERIXDeviceType(DeviceType = "JORNAL_INDOOR")]
    public class DisplayA : JornalIndoorImpl
    {
        public override int EscreveNoDisplay(MCAConnector mcaConnector, string ipMca, string mensagem)
        {
            // Both variants pass the same fixed arguments, including
            // AcaoMensagem.MensagemNaoExpira, and differ only in which display method they call.
            return mcaConnector.EscreveNoDisplayA(ipMca, mensagem, 5, AcaoMensagem.MensagemNaoExpira);
        }
    }

    [EVDERIXDeviceType(DeviceType = "JORNAL_INDOOR")]
    public class DisplayB : JornalIndoorImpl
    {
        public override int EscreveNoDisplay(MCAConnector mcaConnector, string ipMca, string mensagem)
        {
            return mcaConnector.EscreveNoDisplayB(ipMca, mensagem, 5, AcaoMensagem.MensagemNaoExpira);
        }
    }
}
