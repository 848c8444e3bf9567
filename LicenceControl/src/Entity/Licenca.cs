/*
 * Mirrors the licenca XML that the licence server returns, which is also what the encrypted local
 * licence file holds. Every scalar is kept as a string, and parsing into dates and numbers happens
 * later, in ValidationHelper and LicenceHelper. Dependent products, resources and devices are
 * nested lists.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LicenceControl.Entity
{
    [XmlRoot("licenca")]
    public class Licenca
    {
        [XmlElement("keyLicenca")]
        public string KeyLicenca { get; set; }
        /// <summary>
        /// Parsed with Convert.ToDateTime only when the cached copy is validated offline, so the
        /// text must be readable in the current culture.
        /// </summary>
        [XmlElement("dataExpiracao")]
        public string DataExpiracao { get; set; }
        [XmlElement("maximoAtivacao")]
        public string MaximoAtivacao { get; set; }
        [XmlElement("ativacaoExecutada")]
        public string AtivacaoExecutada { get; set; }
        /// <summary>
        /// Either the literal "Ilimitado", read as no limit, or a number; any other text makes the
        /// offline check throw.
        /// </summary>
        [XmlElement("maximoUsuarios")]
        public string MaximoUsuarios { get; set; }
        /// <summary>
        /// Compared by text with the name of the TipoValidacaoUsuario in use, and the user limit
        /// applies only when they match.
        /// </summary>
        [XmlElement("tipoBloqueioUsuario")]
        public string TipoBloqueioUsuario { get; set; }
        [XmlElement("descricao")]
        public string Descricao { get; set; }
        [XmlElement("produto")]
        public string Produto { get; set; }
        [XmlElement("empresa")]
        public string Empresa { get; set; }
        [XmlElement("cdEmpresa")]
        public string CdEmpresa { get; set; }
        [XmlElement("status")]
        public string Status { get; set; }
        [XmlElement("mensagem")]
        public string Mensagem { get; set; }
        [XmlElement("user")]
        public string User { get; set; }
        [XmlElement("password")]
        public string Password { get; set; }
        /// <summary>
        /// Days that the cached licence stays usable without reaching the server; empty, zero or
        /// unparseable text falls back to 20.
        /// </summary>
        [XmlElement("diasToleranciaConsulta")]
        public string DiasToleranciaConsulta { get; set; }

        [XmlArray("produtosDependentes")]
        [XmlArrayItem(typeof(ProdutoDependente), ElementName = "produto")]
        public List<ProdutoDependente> ProdutosDependentes { get; set; }

        [XmlArray("recursos")]
        [XmlArrayItem(typeof(Recurso), ElementName = "recurso")]
        public List<Recurso> Recursos { get; set; }

        [XmlArray("dispositivos")]
        [XmlArrayItem(typeof(Dispositivo), ElementName = "dispositivo")]
        public List<Dispositivo> Dispositivos { get; set; }

        /// <summary>
        /// Has no XML attribute, so the serializer treats it as the element Alerta. LoadLicenca
        /// sets it only after the server's copy has been written to the file.
        /// </summary>
        public string Alerta { get; set; } // Mensagem exibida ao usuário caso licença não seja consultada dentro da data limite/
    }
}
