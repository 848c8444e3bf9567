/*
 * Implements gate open, close and status for subclasses. Each call writes one hex command through
 * the shared ModbusIpCapital and reads back one line under the same lock, and subclasses supply
 * only the open command and the reply that means open.
 */
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.Capital
{
    public abstract class CapitalCancela : Capital
    {
        public const string FECHA_CANCELA = "23 52 4C 45 00 0D 0A";
        public const string STATUS_CANCELA = "23 45 52 4C 0D 0A";

        public abstract string GetComandoAbrir();

        public abstract string GetComandoFechar();

        public abstract string GetStatusAberto();

        #region Methods of Capital

        public override string GetStatus()
        {
            string modbusRetorno = ModbusIp.WriteFromHexReadReturn(STATUS_CANCELA);

            // Example for Cancela: reply "#ERL016" gives "ABERTO" and any other line gives
            // "FECHADO", as the enum name text.
            return (GetStatusAberto().Equals(modbusRetorno) ? StatusCancela.ABERTO : StatusCancela.FECHADO).ToString();
        }
        #endregion

        #region Methods of ICapital

        public IDictionary<string, string> Abrir()
        {
            IDictionary<string, string> result = new Dictionary<string, string>();

            string modbusRetorno = ModbusIp.WriteFromHexReadReturn(GetComandoAbrir());

            // OK is returned whatever the reply line holds; only an exception from the write or
            // read signals failure.
            result.Add("result", "OK");

            return result;
        }

        public IDictionary<string, string> Fechar()
        {
            IDictionary<string, string> result = new Dictionary<string, string>();

            string modbusRetorno = ModbusIp.WriteFromHexReadReturn(FECHA_CANCELA);

            result.Add("result", "OK");

            return result;
        }
        #endregion
    }
}
