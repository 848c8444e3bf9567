/*
 * Maps the "configuracao" table, which holds proxy URL, port, user, password and domain as strings
 * under an auto-incremented ID.
 */
using SQLite;
using System;

namespace Lorrara.MKR.Kernel.Model
{
    [Table("configuracao")]
    public class Configuracao
    {
        [PrimaryKey, AutoIncrement]
        public Int32 ID { get; set; }

        public String ProxyUrl { get; set; }
        public String ProxyPort { get; set; }
        public String ProxyUser { get; set; }
        public String ProxyPass { get; set; }
        public String ProxyDomain { get; set; }
    }
}
