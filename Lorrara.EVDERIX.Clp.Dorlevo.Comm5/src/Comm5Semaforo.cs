/*
 * Drives a two-light signal through the gateway by setting and resetting a green and a red output.
 * It reports the signal with the gate status names: ABERTO when the green output reads on, FECHADO
 * otherwise. Subclasses supply the two output positions.
 */
using System.Collections.Generic;
using System.Threading;

namespace Lorrara.EVDERIX.Clp.Dorlevo.Comm5
{
    public abstract class Comm5Semaforo : Comm5
    {
        /// <summary>
        /// Milliseconds with both lights off between switching one off and the other on.
        /// </summary>
        private const int TEMPO_SLEEP_SEMAFORO = 500;

        public abstract int GetPosicaoVerde();

        public abstract int GetPosicaoVermelho();

        public override string GetStatus()
        {
            try
            {
                ModbusIp.BusConnect();
                ModbusIp.LeituraSaida(GetPosicaoVermelho());
                return (ModbusIp.LeituraSaida(GetPosicaoVerde()) ? StatusCancela.ABERTO : StatusCancela.FECHADO).ToString();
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
                // Red goes off before green comes on, so this method never sets both at once.
                ModbusIp.ResetaSaida(GetPosicaoVermelho());
                Thread.Sleep(TEMPO_SLEEP_SEMAFORO);
                ModbusIp.SetaSaida(GetPosicaoVerde());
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
                var resposta = new Dictionary<string, string>();
                // Reverse order of Abrir: green off, pause, then red on. Both methods answer OK
                // without reading the outputs back.
                ModbusIp.ResetaSaida(GetPosicaoVerde());
                Thread.Sleep(TEMPO_SLEEP_SEMAFORO);
                ModbusIp.SetaSaida(GetPosicaoVermelho());
                resposta.Add("result", "OK");
                return resposta;
            }
            finally
            {
                ModbusIp.BusDisconnect();
            }
        }
    }
}
