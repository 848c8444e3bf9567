/*
 * Controls the barrier through the shared driver. Each public operation opens the bus, reads the
 * barrier position through GetStatus, may send a command, and closes the bus in a finally block,
 * so the socket is released even when the controller answers badly. The returned map carries one
 * "result" key.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.Saturno.Interfaces
{
    public enum StatusCancela
    {
        Aberto = 0,
        Fechado = 1,
        Indefinido = 2
    }

    public abstract class SaturnoCancela : Saturno
    {
        /// <summary>
        /// Needs an open connection, so callers run BusConnect first. Indefinido and any other
        /// value both map to "INDEFINIDO".
        /// </summary>
        public override string GetStatus()
        {
            var ret = ModbusIp.StatusCancelaSaturno();
            switch (ret)
            {
                case StatusCancela.Aberto:
                    return "ABERTO";
                case StatusCancela.Fechado:
                    return "FECHADO";
                default:
                    return "INDEFINIDO";
            }
        }

        public IDictionary<string, string> GetStatusCancela()
        {
            try
            {
                ModbusIp.BusConnect();

                var response = new Dictionary<string, string>();
                var retorno = this.GetStatus();
                response.Add("result", retorno);
                return response;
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

                var response = new Dictionary<string, string>();

                var status = this.GetStatus();
                // The open command is sent only when the barrier isn't already open, and the
                // undefined case counts as not open. Either way the reply is "OK" unless the
                // driver throws.
                if(status == "FECHADO" || status == "INDEFINIDO")
                {
                    ModbusIp.AbrirCancela();
                }
                response.Add("result", "OK");
                return response;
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

                var response = new Dictionary<string, string>();

                var status = this.GetStatus();
                // Mirror of Abrir: sends the close command unless the status is already FECHADO.
                if (status == "ABERTO" || status == "INDEFINIDO")
                {
                    ModbusIp.FecharCancela();
                }
                response.Add("result", "OK");
                return response;
            }
            finally
            {
                ModbusIp.BusDisconnect();
            }
        }
    }
}
