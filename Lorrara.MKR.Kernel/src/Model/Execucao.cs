/*
 * Maps the "execucao" table, with at most one row per Ambiente recording the launched process id
 * and its start time.
 */
using SQLite;
using System;

namespace Lorrara.MKR.Kernel.Model
{
    [Table("execucao")]
    public class Execucao
    {
        [PrimaryKey, Indexed]
        public Int32 AmbienteId { get; set; }
        public Int32 ProcessId { get; set; }

         public DateTime StartTime { get; set; }
    }
}
