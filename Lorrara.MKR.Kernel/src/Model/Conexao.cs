/*
 * Maps the "conexao" table, keyed by Descricao, which update code matches against Ambiente.Muc to
 * find the remote connection.
 */
using SQLite;
using System;

namespace Lorrara.MKR.Kernel.Model
{
    [Table("conexao")]
    public class Conexao
    {
        [PrimaryKey]
        public String Descricao { get; set; }
        public Boolean Ativo { get; set; }
        public String Url { get; set; }
        public Int32 Grupo { get; set; }
        public Int32 Tempo { get; set; }
    }
}
