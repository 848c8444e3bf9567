/*
 * Holds one camera's settings as strings. setConfig fills them from request parameters, getConfig
 * reports them, and CapturaImagem reads them.
 */
namespace Lorrara.EVDERIX.Camera.GenericIP
{
    public class Config
    {
        /// <summary>
        /// Holds the full URL that is downloaded, not only an address, and CapturaImagem uses it
        /// as-is. The credential code parses it as a URI, so it must be absolute.
        /// </summary>
        private string _ip = "http://127.0.0.1/snapshot.cgi";
        private string _usuario = "";
        private string _senha = "";
        private string _altura = "";
        private string _largura = "";
        private string _qualidade = "70";
        /// <summary>
        /// Expected as x;y;width;height, for example "10;20;640;480". An empty value means no crop.
        /// </summary>
        private string _cortar = "";

        public string Cortar
        {
            get { return _cortar; }
            set { _cortar = value; }
        }

        public string Qualidade
        {
            get { return _qualidade; }
            set { _qualidade = value; }
        }

        public string Altura
        {
            get { return _altura; }
            set { _altura = value; }
        }

        public string Largura
        {
            get { return _largura; }
            set { _largura = value; }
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

        /// <summary>
        /// When true, CapturaImagem skips both crop and resize. It then encodes through
        /// GetArrayImage with 100 instead of through CompactImage.
        /// </summary>
        public bool Original { get; set; }
    }
}
