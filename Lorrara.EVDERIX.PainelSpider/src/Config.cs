/*
 * Holds the host and TCP port that IpReader connects to, with defaults of localhost and 2101.
 */
namespace Lorrara.EVDERIX.PainelSpider
{
	public class Config
    {
        private string _ip = "localhost";
        public string Ip { get { return this._ip; } set { this._ip = value; } }

        private int _porta = 2101;
        public int Porta { get { return this._porta; } set { this._porta = value; } }
    }
}
