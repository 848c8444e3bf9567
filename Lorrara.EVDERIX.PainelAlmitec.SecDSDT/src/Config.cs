namespace Lorrara.EVDERIX.PainelAlmitec.SecDSDT
{
    /// <summary>
    /// Classe que representa a configuração do dispositivo
    /// </summary>
    public class Config
    {
        /// <summary>
        /// obtem o ip que será enviado a mensagem
        /// </summary>
        public string Ip { get; set; } = "127.0.0.1";

        /// <summary>
        /// obtem ou a porta que será enviada a mensagem via socket
        /// </summary>
        public int Porta { get; set; } = 2000;
    }
}
