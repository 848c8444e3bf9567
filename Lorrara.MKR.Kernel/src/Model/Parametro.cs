/*
 * Maps the "parametro" table of ordered key/value arguments for one Ambiente. Indice gives their
 * order, and Tipo is an enum telling how each value is meant to be treated.
 */
using SQLite;
using System;

namespace Lorrara.MKR.Kernel.Model
{
    [Table("parametro")]
    public class Parametro
    {
        public enum EnumTipoArgumento
        {
            String,
            Inteiro,
            Password,
            Environment
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Indexed]
        public int AmbienteId { get; set; }
        public int Indice { get; set; }

        [MaxLength(500)]
        public string Chave { get; set; }

        [MaxLength(500)]
        public string Valor { get; set; }
        public EnumTipoArgumento Tipo { get; set; }
    }
}
