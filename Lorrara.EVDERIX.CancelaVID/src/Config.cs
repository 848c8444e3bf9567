/*
 * Holds one controller's connection settings, with defaults that stay in effect until setConfig
 * replaces them from a SET_CONFIG request.
 */
namespace Lorrara.EVDERIX.CancelaVID
{
    public class Config
    {
        /// <summary>
        /// Host used in every status and relay URL the worker builds.
        /// </summary>
        private string _ip = "127.0.0.1";
        /// <summary>
        /// Relay output number, sent as no= in the set_relay URL.
        /// </summary>
        private string _saida = "1";
        /// <summary>
        /// Sent as time= alongside the relay command.
        /// </summary>
        private int _tempo = 3;
        private string _usuario = "admin";
        private string _senha = "admin";
        public string Saida
        {
            get { return _saida; }
            set { _saida = value; }
        }

        public int Tempo
        {
            get { return _tempo; }
            set { _tempo = value; }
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

        public string Ip
        {
            get { return _ip; }
            set { _ip = value; }
        }
    }
}
