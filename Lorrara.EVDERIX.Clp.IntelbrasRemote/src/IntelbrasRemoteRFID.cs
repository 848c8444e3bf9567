/*
 * Waits for a tag from the MIP device configured for this reader. LerRfid enables automatic
 * events, then asks for an event every TEMPO_SLEEP milliseconds until one arrives or
 * TOTAL_MILISEGUNDOS_TIMEOUT has passed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    public abstract class IntelbrasRemoteRFID : IntelbrasRemote
    {
        /// <summary>
        /// A reader has no status of its own, as with Reset.
        /// </summary>
        public override string GetStatus()
        {
            return null;
        }

        public IDictionary<string, string> LerRfid()
        {
            try
            {
                // The counter goes up before BusConnect, so the decrement in finally always
                // matches this increment.
                ModbusIp.CONEXOES_ATIVAS++;
                ModbusIp.BusConnect();
                Dictionary<string, string> collect = new Dictionary<string, string>();
                string result = "OK";

                // With no MIP id configured, the method returns an empty dictionary that has no
                // "result" key.
                if (GetParametros(TipoPosicao.DISPOSITIVO_MIP) > -1)
                {
                    ModbusIp.HabilitaEventoProtSca();

                    DateTime dataInicio = DateTime.Now;
                    while (true)
                    {
                        // The MIP id is looked up again from the configuration on every poll.
                        EventoProtScaCommand eventoProtScaCommand = ModbusIp.RespostaEventoAutomatico(GetParametros(TipoPosicao.DISPOSITIVO_MIP));

                        if (eventoProtScaCommand != null)
                        {
                            // A received event gives "result" OK, "tag_presente" S and the tag id
                            // as text.
                            collect.Add("result", result);
                            collect.Add("tag_presente", "S");
                            collect.Add("tag", eventoProtScaCommand.IdTag.ToString());
                            break;
                        }

                        // The limit is checked after each poll, so an event that arrives at the
                        // limit is still returned. With 60000 ms and 1000 ms pauses, that allows
                        // about 61 polls before the timeout exception.
                        if (DateTime.Now.Subtract(dataInicio).TotalMilliseconds > TOTAL_MILISEGUNDOS_TIMEOUT)
                            throw new Exception("tempo excedido leitura dos dados (timeout " + TOTAL_MILISEGUNDOS_TIMEOUT + " milisegundos)");

                        Thread.Sleep(TEMPO_SLEEP);
                    }
                }
                return collect;
            }
            finally
            {
                ModbusIp.CONEXOES_ATIVAS--;
                ModbusIp.BusDisconnect();
            }
        }
    }
}
