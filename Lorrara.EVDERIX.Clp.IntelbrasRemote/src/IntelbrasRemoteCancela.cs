/*
 * Shared barrier logic. The barrier's position comes from its open or closed sensor input, and the
 * barrier is moved by switching its output. Abrir and Fechar switch the output only when the
 * barrier is not already in the wanted state or its state is unknown. Each method brackets its bus
 * work with BusConnect and a BusDisconnect in a finally block.
 */
using System.Collections.Generic;
using System.Threading;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    public abstract class IntelbrasRemoteCancela : IntelbrasRemote
    {
        public abstract int GetPosicaoSaida();

        /// <summary>
        /// The open sensor wins: when it is configured, a true input means ABERTO. The closed
        /// sensor is read only without an open sensor, and there a false input means ABERTO. With
        /// neither sensor set, the result is INDEFINIDO.
        /// </summary>
        private StatusCancela GetStatusCancela()
        {
            int parametro1 = GetParametros(TipoPosicao.CANCELA_ABERTA);
            int parametro2 = GetParametros(TipoPosicao.CANCELA_FECHADA);
            
            if (parametro1 > -1)
                return (ModbusIp.LeituraEntrada(parametro1)) ? StatusCancela.ABERTO : StatusCancela.FECHADO;
            else
            {
                if (parametro2 > -1)
                    return (!ModbusIp.LeituraEntrada(parametro2)) ? StatusCancela.ABERTO : StatusCancela.FECHADO;
                else
                    return StatusCancela.INDEFINIDO;
            }
        }

        public override string GetStatus()
        {
            try
            {
                ModbusIp.BusConnect();
                ModbusIp.CONEXOES_ATIVAS++;
                StatusCancela statusCancela = GetStatusCancela();
                return statusCancela.ToString();
            }
            finally
            {
                ModbusIp.CONEXOES_ATIVAS--;
                ModbusIp.BusDisconnect();
            }
        }

        public IDictionary<string, string> Abrir()
        {
            try
            {
                ModbusIp.BusConnect();
                Dictionary<string, string> collect = new Dictionary<string, string>();
                // When the first read is not FECHADO, GetStatusCancela runs a second time and
                // reads the input again.
                if (GetStatusCancela() == StatusCancela.FECHADO || GetStatusCancela() == StatusCancela.INDEFINIDO)
                {
                    // With INDEFINIDO the output is switched anyway, so with no sensor configured
                    // every Abrir and Fechar call switches it.
                    AlterarCancela();
                }
                // The reply is OK whenever nothing throws, whether or not the output was switched.
                collect.Add("result", "OK");
                return collect;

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
                Dictionary<string, string> collect = new Dictionary<string, string>();
                string result = "OK";

                if (GetStatusCancela() == StatusCancela.ABERTO || GetStatusCancela() == StatusCancela.INDEFINIDO)
                {
                    AlterarCancela();
                }
                collect.Add("result", result);
                return collect;
            }
            finally
            {
                ModbusIp.BusDisconnect();
            }
        }

        private void AlterarCancela()
        {
            try
            {
                ModbusIp.BusConnect();
                // Uses the configured saida number when there is one, otherwise the subclass's
                // GetPosicaoSaida. For example, Cancela3 with no saidaCancela3 switches output 3.
                ModbusIp.SetaSaida((GetParametros(TipoPosicao.CANCELA_SAIDA) > - 1 ) ? GetParametros(TipoPosicao.CANCELA_SAIDA) : GetPosicaoSaida());
                // Holds for 1000 ms before disconnecting, which delays the reply of Abrir or
                // Fechar.
                Thread.Sleep(TEMPO_SLEEP);
            }
            finally
            {
                ModbusIp.BusDisconnect();
            }
        }
    }
}
