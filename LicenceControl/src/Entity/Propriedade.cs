/*
 * A single name and value pair inside a resource's props list.
 */
using System.Xml.Serialization;

namespace LicenceControl.Entity
{
    public class Propriedade
    {
        [XmlElement("nome")]
        public string Nome { get; set; }
        [XmlElement("valor")]
        public string Valor { get; set; }
    }
}
