/*
 * Pager server connection settings, with defaults kept until setConfig overwrites them: local
 * address, port 3700, no credentials.
 */
namespace Lorrara.EVDERIX.Pager.LRSN
{
    public class Config
    {
        public string Ip { get; set; } = "127.0.0.1";
        public int Porta { get; set; } = 3700;
        public string Usuario { get; set; } = string.Empty;
        public string Senha { get; set; } = string.Empty;
        public string TipoVibracao { get; set; } = "Flash30Sec";

    }
}
