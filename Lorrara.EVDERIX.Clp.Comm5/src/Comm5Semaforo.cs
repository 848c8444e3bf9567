using System.Collections.Generic;
using System.Threading;
using Lorrara.EVDERIX.Lib;
using static Lorrara.EVDERIX.Lib.Converters;

namespace Lorrara.EVDERIX.Clp.Comm5
{
    /// <summary>
    /// Traffic light driven by two outputs, green and red, each held on or off.
    /// </summary>
    public abstract class Comm5Semaforo : Comm5
    {
        /// <summary>
        /// Milliseconds in which both lights are off while switching.
        /// </summary>
        private const int TEMPO_SLEEP_SEMAFORO = 500;

        public abstract int GetPosicaoVerde();

        public abstract int GetPosicaoVermelho();

        /// <summary>
        /// Reports with the barrier enum: ABERTO means green is lit.
        /// </summary>
        public override string GetStatus()
        {
            try
            {
                ModbusIp.BusConnect();

                var posicaoVerde = GetPosicaoParametro(TipoPosicao.SEMAFORO_VERDE) > -1 ? GetPosicaoParametro(TipoPosicao.SEMAFORO_VERDE) : GetPosicaoVerde();
                var posicaoVermelho = GetPosicaoParametro(TipoPosicao.SEMAFORO_VERMELHO);

                // With no configured green position the fixed green output is read, as Abrir and
                // Fechar switch it.
                if (posicaoVerde > -1)
                {
                    if (ModbusIp.LeituraSaida(posicaoVerde))
                    {
                        return StatusCancela.ABERTO.ToString();
                    }
                    else if (posicaoVermelho > -1)
                    {
                        if (!ModbusIp.LeituraSaida(posicaoVermelho))
                        {
                            return StatusCancela.ABERTO.ToString();
                        }
                        else if (ModbusIp.LeituraSaida(posicaoVerde))
                        {
                            return StatusCancela.ABERTO.ToString();
                        }
                    }
                }
                return StatusCancela.FECHADO.ToString();
            }
            finally
            {
                ModbusIp.BusDisconnect();
            }
        }

        /// <summary>
        /// Red goes off before green goes on, so both are never lit together.
        /// </summary>
        public IDictionary<string, string> Abrir()
        {
            try
            {
                ModbusIp.BusConnect();
                var parms = new Dictionary<string, string>();
                ModbusIp.ResetaSaida(GetPosicaoParametro(TipoPosicao.SEMAFORO_VERMELHO) > -1 ? GetPosicaoParametro(TipoPosicao.SEMAFORO_VERMELHO) : GetPosicaoVermelho()); // Desliga o botao vermelho
                Thread.Sleep(TEMPO_SLEEP_SEMAFORO);
                ModbusIp.SetaSaida(GetPosicaoParametro(TipoPosicao.SEMAFORO_VERDE) > -1 ? GetPosicaoParametro(TipoPosicao.SEMAFORO_VERDE) : GetPosicaoVerde()); // Aciona o botao verde
                parms.Add("result", "OK");
                return parms;
            }
            finally
            {
                ModbusIp.BusDisconnect();
            }
        }

        /// <summary>
        /// Green goes off before red goes on, so both are never lit together.
        /// </summary>
        public IDictionary<string, string> Fechar()
        {
            try
            {
                ModbusIp.BusConnect();
                var parms = new Dictionary<string, string>();
                ModbusIp.ResetaSaida(GetPosicaoParametro(TipoPosicao.SEMAFORO_VERDE) > -1 ? GetPosicaoParametro(TipoPosicao.SEMAFORO_VERDE) : GetPosicaoVerde()); // Desliga o botao verde
                Thread.Sleep(TEMPO_SLEEP_SEMAFORO);
                ModbusIp.SetaSaida(GetPosicaoParametro(TipoPosicao.SEMAFORO_VERMELHO) > -1 ? GetPosicaoParametro(TipoPosicao.SEMAFORO_VERMELHO) : GetPosicaoVermelho()); // Aciona o botao Vermelho
                parms.Add("result", "OK");
                return parms;
            }
            finally
            {
                ModbusIp.BusDisconnect();
            }
        }
    }
}
