/*
 * Drives a gate through the gateway: status comes from one input, opening and closing are
 * one-second pulses on two outputs, and closing waits for the crush sensor. Each public method
 * opens the connection, and the private pulse helpers call connect and disconnect themselves. The
 * inner disconnect closes the shared socket, so nothing here touches the bus after a helper
 * returns. Replies are dictionaries with a single result key.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;
using System.Threading;

namespace Lorrara.EVDERIX.Clp.Dorlevo.Comm5
{
    public enum StatusCancela
    {
        FECHADO = 0,
        ABERTO = 1,
    }

    public abstract class Comm5Cancela : Comm5
    {
        /// <summary>
        /// Poll count for the crush sensor; with TEMPO_SLEEP at 1000 ms this caps the wait at about
        /// 600 seconds.
        /// </summary>
        private const int TENTATIVAS_FECHAMENTO = 600;


        public abstract int GetPosicaoSaidaFechar();

        public abstract int GetPosicaoSaidaAbrir();

        public abstract int GetPosicaoLeituraFechada();

        public abstract int GetPosicaoLeituraAberta();

        public abstract int GetPosicaoSensorEsmagamento();

        private StatusCancela GetStatusCancela()
        {
            // Only the open input is read: off means FECHADO, so a gate that is neither fully open
            // nor fully closed reports closed.
            return ModbusIp.LeituraEntrada(GetPosicaoLeituraAberta()) ? StatusCancela.ABERTO : StatusCancela.FECHADO;
        }

        public override string GetStatus()
        {
            try
            {
                ModbusIp.BusConnect();
                return this.GetStatusCancela().ToString();
            }
            finally
            {
                ModbusIp.BusDisconnect();
            }
        }

        public IDictionary<string, string> Abrir()
        {
            try
            {
                ModbusIp.BusConnect();
                var resposta = new Dictionary<string, string>();
                // Pulses only when the gate reads closed; an open gate still returns OK without
                // touching the outputs.
                if (GetStatusCancela() == StatusCancela.FECHADO)
                {
                    AbrirCancela();
                }

                resposta.Add("result", "OK");
                return resposta;
            }
            finally
            {
                ModbusIp.BusDisconnect();
            }
        }

        public IDictionary<string, string> Fechar()
        {
            try
            {
                ModbusIp.BusConnect();
                var retorno = new Dictionary<string, string>();
                string msg = "OK";
                if (this.GetStatusCancela() == StatusCancela.ABERTO)
                {
                    // A true reading lets the close go ahead. A gate that already reads closed
                    // skips all of this and returns OK.
                    var semObstrucao = ModbusIp.LeituraEntrada(GetPosicaoSensorEsmagamento());
                    // Aguarda a liberação do sensor de esmagamento antes de retornar erro
                    var tentativa = 0;
                    // Example: if the input turns true on the third poll, the loop sleeps three
                    // times, about 3 s, then closes. If it never does, the loop exits after 600
                    // polls, with the socket held open throughout.
                    while (tentativa < TENTATIVAS_FECHAMENTO && !semObstrucao)
                    {
                        Thread.Sleep(TEMPO_SLEEP);
                        tentativa++;
                        semObstrucao = ModbusIp.LeituraEntrada(GetPosicaoSensorEsmagamento());
                    }

                    if (!semObstrucao)
                    {
                        msg = "Cancela obstruída.";
                    }
                    else
                    {
                        FecharCancela();
                    }
                }

                retorno.Add("result", msg);
                return retorno;
            }
            finally
            {
                ModbusIp.BusDisconnect();
            }
        }

        /// <summary>
        /// Sets the output, holds it for TEMPO_SLEEP, then resets it, so the PLC sees a one-second
        /// pulse. The finally closes the socket even though the caller still holds it.
        /// </summary>
        private void AbrirCancela()
        {
            try
            {
                ModbusIp.BusConnect();
                ModbusIp.SetaSaida(GetPosicaoSaidaAbrir());
                Thread.Sleep(TEMPO_SLEEP);
                ModbusIp.ResetaSaida(GetPosicaoSaidaAbrir());
            }
            finally
            {
                ModbusIp.BusDisconnect();
            }
        }

        private void FecharCancela()
        {
            try
            {
                ModbusIp.BusConnect();
                ModbusIp.SetaSaida(GetPosicaoSaidaFechar());
                Thread.Sleep(TEMPO_SLEEP);
                ModbusIp.ResetaSaida(GetPosicaoSaidaFechar());
            }
            finally
            {
                ModbusIp.BusDisconnect();
            }
        }
    }
}
