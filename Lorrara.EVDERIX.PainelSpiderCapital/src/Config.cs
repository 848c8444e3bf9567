/*
 * Holds one display's send settings: address and port, whether a reply byte is checked, how many
 * times each message is sent, the effects hex code and the expected reply byte, all read by
 * IpReader while sending.
 */
namespace Lorrara.EVDERIX.PainelSpiderCapital
{
    public class Config
    {
        private string _ip = "127.0.0.1";
        private int _porta = 2101;

        public string Ip
        {
            get
            {
                return this._ip;
            }
            set
            {
                this._ip = value;
            }
        }

        public int Porta
        {
            get
            {
                return this._porta;
            }
            set
            {
                this._porta = value;
            }
        }

        public int CheckRetorno { get; set; }

        public int NumeroEnvios { get; set; } = 1;

        public string Efeitos { get; set; } = "C509";

        public int? RetornoSucesso { get; set; } = 6;

    }
}
