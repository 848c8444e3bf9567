/*
 * Carries one event decoded by ConverteEventoProtSca: validity, ids read from fixed hex offsets,
 * type and status codes, event time, and when it was cached.
 */
using System;

namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    public class EventoProtScaCommand
    {
        public bool Valido { get; set; }
        public int IdEvento { get; set; }
        public int IdUsuario { get; set; }
        public int IdDispositivo { get; set; }
        public int IdTag { get; set; }
        public string Tipo { get; set; }
        public string Status { get; set; }
        public DateTime Data { get; set; }
        public DateTime DataAdicionada { get; set; }
    }
}
