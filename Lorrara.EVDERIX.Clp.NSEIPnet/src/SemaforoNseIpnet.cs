/*
 * Drives a traffic light made of two outputs on the NSE IPnet bus, a green and a red position
 * supplied by each subclass. Each command opens the bus connection, reads or changes outputs, and
 * always disconnects in finally, even when it throws. Opening switches green on and then red off,
 * closing switches green off and then red on, and both re-read the outputs and throw unless the
 * light ended in the requested state.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;
using System.Threading;

namespace Lorrara.EVDERIX.Clp.NSEIPnet
{
    public abstract class SemaforoNseIpnet : NseIpnet
    {
        public abstract int GetPosicaoVerde();

        public abstract int GetPosicaoVermelho();

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public IDictionary<string, string> statusSemaforo()
        {
            try
            {
                ModbusIp.BusConnect();

                var results = new Dictionary<string, string>();

                // Sends a fresh read command; the result is null when neither position is set, and
                // that null is stored under "result".
                var stringResult = GetStatus();

                results.Add("result", stringResult);
                return results;
            }
            finally
            {
                ModbusIp.BusDisconnect();
            }
        }

        public override string GetStatus()
        {
            var enumResult = GetStatusEnum();

            if(enumResult == null)
                return null;

            return enumResult.ToString();
        }

        private StatusSemaforo? GetStatusEnum(bool enviarComandoLeitura = true)
        {
            var status = ModbusIp.LeituraSaidas(enviarComandoLeitura);

            // Red is checked first, so with both positions set the light reports FECHADO; with
            // neither set the result is null.
            if (Converters.LePosicao(status, GetPosicaoVermelho()))
                return StatusSemaforo.FECHADO;
            else if (Converters.LePosicao(status, GetPosicaoVerde()))
                return StatusSemaforo.ABERTO;
            
            return null;
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public IDictionary<string, string> abrirSemaforo()
        {
            try
            {
                ModbusIp.BusConnect();

                var results = new Dictionary<string, string>();

                // One reading drives both decisions below, so each output is written only when it
                // differs from the wanted state.
                var result = ModbusIp.LeituraSaidas();
                var status = Converters.LePosicao(result, GetPosicaoVermelho()); // Verifica se está fechado
                var stretoonAberto = Converters.LePosicao(result, GetPosicaoVerde()); // Verifica se o streton está ligado

                if(!stretoonAberto)
                {
                    ModbusIp.SetaSaida(GetPosicaoVerde(), true);
                    Thread.Sleep(100);
                }

                if(status)
                {
                    ModbusIp.SetaSaida(GetPosicaoVermelho(), false);
                    Thread.Sleep(100);
                }

                // Sends a new read command to verify; FECHADO or null (shown empty in the message)
                // raises an exception even though outputs may already have been changed.
                var retorno = GetStatusEnum();
                if(retorno != StatusSemaforo.ABERTO)
                    throw new System.Exception(string.Format("Dispositivo não alterou as saídas corretamente. Status retornado: {0}", retorno));

                results.Add("result","OK");
                return results;
            }
            finally 
            {
                ModbusIp.BusDisconnect();
            }
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("result")]
        [EVDERIXCmdRequestParams()]
        public IDictionary<string, string> fecharSemaforo()
        {
            try{
                ModbusIp.BusConnect();

                var results = new Dictionary<string, string>();

                var result = ModbusIp.LeituraSaidas();
                var status = Converters.LePosicao(result, GetPosicaoVermelho());
                var stretoonAberto = Converters.LePosicao(result, GetPosicaoVerde());

                // Example with Semaforo1: starting open (position 1 on, 2 off), this writes
                // position 1 off, then position 2 on, then reads back to confirm FECHADO.
                if(stretoonAberto)
                {
                    ModbusIp.SetaSaida(GetPosicaoVerde(),false);
                    Thread.Sleep(100);
                }

                if(!status)
                {
                    ModbusIp.SetaSaida(GetPosicaoVermelho(),true);
                    Thread.Sleep(100);
                }

                var retorno = GetStatusEnum();
                if (retorno != StatusSemaforo.FECHADO)
                    throw new System.Exception(string.Format("Dispositivo não alterou as saídas corretamente. Status retornado: {0}", retorno));

                results.Add("result","OK");
                return results;
            }
            finally {
                ModbusIp.BusDisconnect();
            }
        }

        /// <summary>
        /// GetStatus returns the member name as text, "FECHADO" or "ABERTO".
        /// </summary>
        public enum StatusSemaforo
        {
            FECHADO,
            ABERTO
        }

    }


}
