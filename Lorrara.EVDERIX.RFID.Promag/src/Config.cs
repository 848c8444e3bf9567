/*
 * Holds the reader's connection settings, with defaults of the local address, port 8881 and 10
 * tentativas; IpReader.ReceiveBytes allows that many one-second waiting rounds before it gives up.
 */
namespace Lorrara.EVDERIX.RFID.Promag
{
    public class Config
    {
        string _ip = "127.0.0.1";
        int _porta = 8881;
        int _tentativas = 10;

        #region Property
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
        #endregion
    }
}
