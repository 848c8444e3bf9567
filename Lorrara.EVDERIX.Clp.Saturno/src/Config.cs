using System;

namespace Lorrara.EVDERIX.Clp.Saturno
{
    /// <summary>
    /// Defaults apply until setConfig runs with non-empty data.
    /// </summary>
    public class Config
    {
        /// <summary>
        /// Endereco IP do CLP
        /// </summary>
        public String Ip { get; set; } = "127.0.0.1";
        /// <summary>
        /// Porta TCP do CLP
        /// </summary>
        public ushort Porta { get; set; } = 5000;
    }
}
