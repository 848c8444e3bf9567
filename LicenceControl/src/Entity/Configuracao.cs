using System.Xml.Serialization;

namespace LicenceControl.Entity
{
    /// <summary>
    /// Serialized with XML and stored encrypted in CONFIG_FILE.
    /// </summary>
    [XmlRoot()]
    public class Configuracao
    {
        [XmlElement()]
        public string ChaveLicenca { get; set; }

        [XmlElement()]
        public string NmProduto { get; set; }

        [XmlElement()]
        public string Login { get; set; }

        /// <summary>
        /// Sent as the password of the HTTP Basic credentials on every server request.
        /// </summary>
        [XmlElement()]
        public string Senha { get; set; }

        [XmlElement()]
        public int CdEmpresa { get; set; }

        [XmlElement()]
        public string CaminhoLicenca { get; set; }

        /// <summary>
        /// Base address of the licence server's requests; the fixed address is used when it is empty.
        /// </summary>
        [XmlElement()]
        public string UrlMus { get; set; }
    }
}
