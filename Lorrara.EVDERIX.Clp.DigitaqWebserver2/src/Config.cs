/*
 * Holds the connection and relay settings that HttpWorker reads on every request. The defaults
 * match the fallbacks that HttpWorker.setConfig uses.
 */
using System;

namespace Lorrara.EVDERIX.Clp.DigitaqWebserver2
{
    public class Config
    {
        public string Ip { get; set; } = "127.0.0.1";
        public UInt16 Porta { get; set; }
        public string Pin { get; set; } = "000";
        public int ReleCancela1 { get; set; } = 1;
        public int ReleCancela2 { get; set; } = 2;
        public int ReleCancela3 { get; set; } = 3;
        public int ReleCancela4 { get; set; } = 4;
        public int ReleSemaforo1 { get; set; } = 5;
        public int ReleSemaforo2 { get; set; } = 6;
        public int ReleSemaforo3 { get; set; } = 7;
        public int ReleSemaforo4 { get; set; } = 8;
        /// <summary>
        /// A null value means Semaforo5 to 8 have no relay: no switch request is sent and their
        /// status is INDEFINIDO.
        /// </summary>
        public int? ReleSemaforo5 { get; set; } = null;
        public int? ReleSemaforo6 { get; set; } = null;
        public int? ReleSemaforo7 { get; set; } = null;
        public int? ReleSemaforo8 { get; set; } = null;
    }

}
