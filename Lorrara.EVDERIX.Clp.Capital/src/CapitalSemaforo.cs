/*
 * Drives a traffic light the way CapitalCancela drives a gate: Abrir sends the subclass green
 * command, Fechar sends a shared command, and GetStatus compares the status reply with the
 * subclass green reply.
 */
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.Capital
{
    public abstract class CapitalSemaforo : Capital
    {
        public const string FECHA = "23 52 4C 45 00 0D 0A";
        public const string STATUS = "23 45 52 4C 0D 0A";

        public abstract string GetComandoVerde();

        public abstract string GetStatusVerde();

        #region Methods of Capital

        public override string GetStatus()
        {
            string modbusRetorno = ModbusIp.WriteFromHexReadReturn(STATUS);

            // Reuses the StatusCancela enum, so a light reports "ABERTO" when its green reply
            // matches exactly and "FECHADO" otherwise.
            return (GetStatusVerde().Equals(modbusRetorno) ? StatusCancela.ABERTO : StatusCancela.FECHADO).ToString();
        }
        #endregion

        #region Methods of ICapital
        public IDictionary<string, string> Abrir()
        {
            IDictionary<string, string> result = new Dictionary<string, string>();

            string modbusRetorno = ModbusIp.WriteFromHexReadReturn(GetComandoVerde());

            result.Add("result", "OK");

            return result;
        }

        public IDictionary<string, string> Fechar()
        {
            IDictionary<string, string> result = new Dictionary<string, string>();

            // Every subclass sends these same bytes; only the open command differs per light.
            string modbusRetorno = ModbusIp.WriteFromHexReadReturn(FECHA);

            result.Add("result", "OK");

            return result;
        }
        #endregion
    }
}
