using Lorrara.EVDERIX.Lib;
using static Lorrara.EVDERIX.Lib.Converters;
using System.Threading;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.Comm5
{
    /// <summary>
    /// Barrier that is moved by pulsing a single output, which both opens and closes it.
    /// </summary>
    public abstract class Comm5Cancela : Comm5
    {
        /// <summary>
        /// With the 1000 ms interval this allows about 600 s of polling the crush sensor before
        /// giving up.
        /// </summary>
        private const int TENTATIVAS_FECHAMENTO = 600;

        public abstract int GetPosicaoSaida();

        public abstract int GetPosicaoLeituraFechada();

        public abstract int GetPosicaoLeituraAberta();

        public abstract int GetPosicaoSensorEsmagamento();

        /// <summary>
        /// Assumes the bus is already connected; callers open it first.
        /// </summary>
        private StatusCancela GetStatusCancela()
        {
            var posicaoSensorAberta = GetPosicaoParametro(TipoPosicao.CANCELA_ABERTA) > -1 ? GetPosicaoParametro(TipoPosicao.CANCELA_ABERTA) : GetPosicaoLeituraAberta();
            var posicaoSensorFechada = GetPosicaoParametro(TipoPosicao.CANCELA_FECHADA);

            // With no configured open-sensor position the fixed open input is read.
            if (posicaoSensorAberta > -1)
            {
                if (ModbusIp.LeituraEntrada(posicaoSensorAberta))
                {
                    return StatusCancela.ABERTO;
                }
                else if (posicaoSensorFechada > -1)
                {
                    if (!ModbusIp.LeituraEntrada(posicaoSensorFechada))
                    {
                        return StatusCancela.ABERTO;
                    }
                    // Rechecks the fixed open input, not the configured one.
                    if (ModbusIp.LeituraEntrada(GetPosicaoLeituraAberta()))
                    {
                        return StatusCancela.ABERTO;
                    }
                }
            }
            return StatusCancela.FECHADO;
        }

        /// <summary>
        /// Result text is the enum name, ABERTO or FECHADO.
        /// </summary>
        public override string GetStatus()
        {
            try
            {
                ModbusIp.BusConnect();
                var status = GetStatusCancela();
                return status.ToString();
            }
            finally
            {
                ModbusIp.BusDisconnect();
            }
        }

        /// <summary>
        /// Because the same pulse toggles the barrier, it is sent only when the barrier reads as
        /// closed; otherwise a second pulse would close it again.
        /// </summary>
        public IDictionary<string, string> Abrir()
        {
            try
            {
                ModbusIp.BusConnect();
                var parms = new Dictionary<string, string>();
                if (GetStatusCancela() == StatusCancela.FECHADO) // Se nao estiver aberta, abre
                {
                    AlterarCancela();
                }
                parms.Add("result", "OK");
                return parms;
            }
            finally
            {
                ModbusIp.BusDisconnect();
            }
        }

        /// <summary>
        /// Returns "OK" or "Cancela obstruída."; the pulse is sent only when the barrier reads as
        /// open.
        /// </summary>
        public IDictionary<string, string> Fechar()
        {
            try
            {
                ModbusIp.BusConnect();
                var parms = new Dictionary<string, string>();
                var result = "OK";
                if (GetStatusCancela() == StatusCancela.ABERTO)  // Se estiver aberta, fecha
                {
                    // Without a configured crush-sensor position the barrier closes at once,
                    // without any wait.
                    if (GetPosicaoParametro(TipoPosicao.SENSOR_ESMAGAMENTO) != -1)
                    {
                        var temPessoa = ModbusIp.LeituraEntrada(GetPosicaoParametro(TipoPosicao.SENSOR_ESMAGAMENTO));
                        var contFechamento = 0;
                        // Polls once per second until the sensor input goes on or the attempts run
                        // out. The pulse is sent only when the input is on.
                        while (contFechamento < TENTATIVAS_FECHAMENTO && !temPessoa)
                        {
                            Thread.Sleep(TEMPO_SLEEP);
                            contFechamento++;

                            temPessoa = ModbusIp.LeituraEntrada(GetPosicaoParametro(TipoPosicao.SENSOR_ESMAGAMENTO));
                        }
                        // The input still off after all attempts means no pulse is sent and the
                        // obstruction message is returned.
                        if (!temPessoa)
                        {
                            result = "Cancela obstruída.";
                        }
                        else
                        {
                            AlterarCancela();
                        }
                    }
                    else
                    {
                        AlterarCancela();
                    }
                }
                parms.Add("result", result);
                return parms;
            }
            finally
            {
                ModbusIp.BusDisconnect();
            }
        }

        /// <summary>
        /// Sends a 1 s pulse: set the output, wait, reset it.
        /// </summary>
        private void AlterarCancela()
        {
            try
            {
                var posicaoSaida = GetPosicaoParametro(TipoPosicao.CANCELA_SAIDA);

                ModbusIp.SetaSaida(posicaoSaida > -1 ? posicaoSaida : GetPosicaoSaida());// Aciona o botao para abrir
                Thread.Sleep(TEMPO_SLEEP);
                ModbusIp.ResetaSaida(posicaoSaida > -1 ? posicaoSaida : GetPosicaoSaida()); // Desliga o botao para abrir
            }
            finally
            {
                // Drops the connection right after the pulse, so the caller's own finally
                // disconnects a second time.
                ModbusIp.BusDisconnect();
            }
        }
    }
}
