/*
 * Maps the server's erro response. IsFromFile is not serialized and marks errors read back from
 * the local licence file.
 */
using System.Xml.Serialization;

namespace LicenceControl.Entity
{
    [XmlRoot("erro")]
    public class LicencaErro
    {
        [XmlElement("status")]
        public string Status { get; set; }
        [XmlElement("mensagem")]
        public string Mensagem { get; set; }

        [XmlIgnore]
        public bool IsFromFile { get; set; }
    }
}
