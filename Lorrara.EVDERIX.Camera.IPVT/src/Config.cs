/*
 * Holds the connection settings that HttpWorker reads to build the snapshot URL and credentials.
 * Until setConfig assigns them, Ip defaults to loopback and Usuario to admin.
 */
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Camera.IPVT
{
    public class Config
    {

        private string _ip = "127.0.0.1";
        private string _usuario = "admin";
        private string _senha = "";

        public string Usuario
        {
            get { return _usuario; }
            set { _usuario = value; }

        }

        public string Senha
        {
            get { return _senha; }
            set { _senha = value; }

        }

        public string Ip
        {
            get { return _ip; }
            set { _ip = value; }

        }

    }
}
