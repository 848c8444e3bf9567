/*
 * Implements the device behind this module's reader actions. It keeps one Config, replaced by
 * setConfig and reported by getConfig. GetResultado scans recent XML files in the configured
 * folder, newest first. It strips namespaces with RemoveNameSpaces and runs the configured XPath 2
 * query, then wraps the first match through GetXmlResultAmostra.
 */
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using Wmhelp.XPath2;

namespace Lorrara.EVDERIX.MedidorAmostra.Generico
{
    public class GenericReader : IHRFDevice
    {
        private Config config = new Config();

        /// <summary>
        /// An empty byte array leaves the current settings untouched. Otherwise all three settings
        /// are replaced together by a new Config built from the path, string and tempoLeitura
        /// parameters.
        /// </summary>
        public override void setConfig(byte[] data)
        {
            if (data.Length > 0)
            {
                Config c = new Config
                {
                    Path = XMLTools.extractStringParam(data, "path"),
                    String = XMLTools.extractStringParam(data, "string"),
                    TempoLeitura = XMLTools.extractIntParam(data, "tempoLeitura")
                };
                this.Config = c;
            }
        }

        /// <summary>
        /// TempoLeitura is sent as its decimal text, for example 1 becomes "1".
        /// </summary>
        public override byte[] getConfig()
        {
            Dictionary<String, String> values = new Dictionary<String, String>();

            values["device_id"] = DeviceName;
            values["path"] = config.Path;
            values["string"] = config.String;
            values["tempoLeitura"] = config.TempoLeitura.ToString();

            return XMLTools.createSuccessResponse(values);
        }

        public string GetInstanceName()
        {
            return DeviceName;
        }

        public void SetInstanceName(string name)
        {
            DeviceName = name;
        }

        /// <summary>
        /// Returns on the first file whose query yields an element, so older files are not read. If
        /// no file matches, it throws a capture-timeout exception. Errors inside the search are
        /// rethrown with a "Falha ao obter resultado" prefix.
        /// </summary>
        public byte[] GetResultado(string idAmostra)
        {
            try
            {
                var path = WebUtility.HtmlDecode(config.Path);
                // TempoLeitura counts whole days. With 3, only files written within the 72 hours
                // before now are considered.
                var minDt = DateTime.Now.Subtract(new TimeSpan(config.TempoLeitura, 0, 0, 0));
                var files = new DirectoryInfo(Path.Combine(path)).EnumerateFiles("*.xml").
                    Where(f => f.LastWriteTime >= minDt).
                    OrderByDescending(f => f.LastWriteTime);

                Dictionary<String, String> values = new Dictionary<String, String>();
                values["device_id"] = DeviceName;
                List<ParmsAux> parms = new List<ParmsAux>();
                foreach (FileInfo file in files)
                {
                    var doc = RemoveNameSpaces(XDocument.Load(file.FullName));
                    // config.String is a composite format string whose {0} receives the sample id.
                    // For id "123", each {0} becomes 123 before HTML decoding and XPath 2
                    // evaluation.
                    var query = WebUtility.HtmlDecode(String.Format(config.String, idAmostra));
                    var found = doc.XPath2SelectElement(query);
                    if (found != null)
                    {
                        var value = found.Value;
                        parms.Add(new ParmsAux { chave = "resultado", valor = GetXmlResultAmostra(value, file.LastWriteTime) });
                        return XMLTools.createSuccessResponse(values, parms);
                    }
                }
                Thread.Sleep(100);
            }
            catch (Exception ex)
            {
                throw new Exception("Falha ao obter resultado: " + ex.Message);
            }
            throw new Exception("Tempo de captura excedido.");
        }

        /// <summary>
        /// Lets queries use unprefixed names. Namespace declarations are deleted, each element
        /// takes its local name, and each attribute is re-added under its local name with the same
        /// value. The document is changed in place.
        /// </summary>
        public XDocument RemoveNameSpaces(XDocument doc)
        {
            doc.Descendants()
            .Attributes()
            .Where(x => x.IsNamespaceDeclaration)
            .Remove();

            foreach (var elem in doc.Descendants())
            {
                elem.Name = elem.Name.LocalName;
            }

            foreach (var attr in doc.Descendants().Attributes())
            {
                var parent = attr.Parent;
                attr.Remove();
                parent.Add(new XAttribute(attr.Name.LocalName, attr.Value));
            }

            return doc;
        }

        /// <summary>
        /// The date uses DateTime's default, culture-dependent text. The result is escaped with
        /// SecurityElement.Escape so that characters such as &lt; and &amp; stay valid inside the
        /// param element.
        /// </summary>
        private string GetXmlResultAmostra(string resultado, DateTime dataModif)
        {
            StringBuilder xmlStr = new StringBuilder();
            xmlStr.AppendLine(("<param name=\"data\">" + dataModif + "</param>"));
            xmlStr.AppendLine(("<param name=\"resultado\">" + SecurityElement.Escape(resultado) + "</param>"));
            return xmlStr.ToString();
        }

        /// <summary>
        /// Works on text: every xmlns declaration the pattern matches is removed from the outer
        /// XML, and the rest is parsed into a new XmlDocument.
        /// </summary>
        public XmlNode RemoveAllNamespaces(XmlNode documentElement)
        {
            string xmlnsPattern = "\\s+xmlns\\s*(:\\w)?\\s*=\\s*\\\"(?<url>[^\\\"]*)\\\"";
            string outerXml = documentElement.OuterXml;
            foreach (Match match in Regex.Matches(outerXml, xmlnsPattern))
            {
                outerXml = outerXml.Replace(match.ToString(), "");
            }
            XmlDocument newDocumentElement = new XmlDocument();
            newDocumentElement.LoadXml(outerXml);
            return newDocumentElement;
        }

        /// <summary>
        /// Fresh Config instances set Path to null, so this stays false until a configuration
        /// supplies a path.
        /// </summary>
        public bool Status
        {
            get { return (this.config != null && this.config.Path != null); }
        }

        public Config Config
        {
            get
            {
                return this.config;
            }
            set
            {
                this.config = value;
            }
        }

        /// <summary>
        /// Replies with the device name alone; no file is read.
        /// </summary>
        internal byte[] GetUltimoResultado()
        {
            Dictionary<String, String> values = new Dictionary<String, String>();
            values["device_id"] = DeviceName;

            return XMLTools.createSuccessResponse(values);
        }
    }
}
