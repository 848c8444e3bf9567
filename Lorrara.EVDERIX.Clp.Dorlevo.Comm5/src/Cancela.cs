/*
 * Binds the gate logic of Comm5Cancela to fixed I/O positions and exposes open, close and status
 * as commands. The gateway registers it under the name Cancela, and EXECUTE reaches it through the
 * three command methods below.
 */
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.Dorlevo.Comm5
{
    [EVDERIXDeviceType(DeviceType = "CANCELA")]
    public class Cancela : Comm5Cancela
    {
        /// <summary>
        /// Output 1 is pulsed to close and output 2 to open. Input 2 alone decides the reported
        /// status, and input 3 is the crush sensor polled before closing.
        /// </summary>
        public override int GetPosicaoSaidaFechar()
        {
            return 1;
        }

        public override int GetPosicaoSaidaAbrir()
        {
            return 2;
        }

        public override int GetPosicaoLeituraFechada()
        {
            return 1;
        }

        public override int GetPosicaoLeituraAberta()
        {
            return 2;
        }

        public override int GetPosicaoSensorEsmagamento()
        {
            return 3;
        }

        public override string GetDeviceName()
        {
            return "Cancela";
        }

        /// <summary>
        /// Public methods marked EVDERIXCommand are the only ones that EXECUTE may call by name.
        /// </summary>
        [EVDERIXCommand]
        [EVDERIXCmdRequestParams()]
        [EVDERIXCmdResponseParams("result")]
        public IDictionary<string, string> abrirCancela()
        {
            return Abrir();
        }

        [EVDERIXCommand]
        [EVDERIXCmdRequestParams()]
        [EVDERIXCmdResponseParams("result")]
        public IDictionary<string, string> fecharCancela()
        {
            // Can block for about 600 seconds while input 3 stays off, then reports the gate as
            // obstructed instead of closing.
            return Fechar();
        }

        [EVDERIXCommand]
        [EVDERIXCmdRequestParams()]
        [EVDERIXCmdResponseParams("result")]
        public IDictionary<string, string> statusCancela()
        {
            return GetStatusResult();
        }
    }
}
