/*
 * Holds the camera address, user name and password that HttpWorker reads. They default to the
 * loopback address and empty credentials until setConfig replaces them.
 */
namespace Lorrara.EVDERIX.Camera.Sony.SNC
{
    public class Config
    {
        #region atributos
        private string _ip = "127.0.0.1";

        private string _usuario = "";

        private string _senha = "";

        #endregion


        #region propriedades

        public string Ip
        {
            get { return _ip; }
            set { _ip = value; }
        }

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

        #endregion
    }
}
