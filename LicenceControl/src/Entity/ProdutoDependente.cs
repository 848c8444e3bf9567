/*
 * One entry of a licence's dependent product list, read from XML.
 */
using System.Xml.Serialization;

namespace LicenceControl.Entity
{
    public class ProdutoDependente
    {
        [XmlElement("nmProduto")]
        public string Produto { get; set; }
        [XmlElement("descricao")]
        public string Descricao { get; set; }
    }
}
