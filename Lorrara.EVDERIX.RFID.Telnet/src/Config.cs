/*
 * Holds the settings an IpReader works from: host and port for the TCP connection, the character
 * code that separates tags, how many one-second polls to wait for data, and optional
 * comma-separated tag prefixes.
 */
namespace Lorrara.EVDERIX.RFID.Telnet
{
    public class Config
    {

        private string _ip = "127.0.0.1";
        private int _porta = 8881;
        private int _delimiter = 13;
        private int _tentativas = 10;

        public int Delimiter
        {
            get { return _delimiter; }
            set { _delimiter = value; }
        }

        public int Porta
        {
            get { return _porta; }
            set { _porta = value; }
        }
        public string Ip
        {
            get { return _ip; }
            set { _ip = value; }
        }

        public int Tentativas
        {
            get { return _tentativas; }
            set { _tentativas = value; }
        }

        public string CaractereInicial { get; set; }
    }
}
