/*
 * Maps the "tarefa" table. Because AmbienteId is the primary key, it holds at most one schedule
 * per Ambiente, with an interval and execution timestamps.
 */
using SQLite;
using System;

namespace Lorrara.MKR.Kernel.Model
{
    [Table("tarefa")]
    public class Tarefa
    {
        [PrimaryKey, Indexed]
        public int AmbienteId { get; set; }

        public DateTime InicioExecucao { get; set; }
        public DateTime UltimaExecucao { get; set; }
        public DateTime Expiracao { get; set; }

        public TimeSpan Intervalo { get; set; }

        public DateTime HoraExecucao { get; set; }
    }
}
