/*
 * Named licensed resource with its property list, read from the recursos element of the licence
 * XML.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LicenceControl.Entity
{
    public class Recurso
    {
        [XmlElement("dsRecurso")]
        public string Nome { get; set; }

        [XmlArray("props")]
        [XmlArrayItem(typeof(Propriedade), ElementName = "prop")]
        public List<Propriedade> Propriedades { get; set; }
    }
}
