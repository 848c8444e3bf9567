/*
 * Reads and writes two XML shapes. Requests are a <params> root holding children with a name
 * attribute. Replies are either <success><content> with <result name> children, or
 * <error><detail>. The extract readers parse the bytes again on every call and match names
 * exactly. They turn any failure into an empty or default value, whereas GetResults throws. The
 * create writers build a fresh document, including the XML declaration, and return its text as
 * UTF-8 bytes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace Lorrara.EVDERIX.Lib
{     
    public class XMLTools
    {
        /// <summary>
        /// Returns the first child of the root params element whose name attribute equals attribute
        /// exactly, with case mattering. It returns null when nothing matches, when the bytes are
        /// not XML, when the root is not params, or when a child before the match has no name
        /// attribute.
        /// </summary>
        public static XmlNode extractNode(byte[] data, string attribute)
        {
            try
            {
                   using (MemoryStream stream = new MemoryStream())
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;

                        stream.Write(data, 0, data.Length);
                        stream.Position = 0;
                        doc.Load(stream);

                        foreach (XmlNode node in doc["params"])
                        {
                            if (node.Attributes["name"].Value == attribute) { return node; }
                        }
                    }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Parses a reply built by createSuccessResponse or createErrorResponse into name-to-value
        /// pairs. Unreadable bytes or any error element throw an Exception, which carries the
        /// detail text in the error case. A repeated result name makes Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        public static Dictionary<string, string> GetResults(byte[] data)
        {
            Dictionary<string, string> results = new Dictionary<string, string>();
            XmlDocument doc = null;
            try
            {
                doc = GetXMLFromBytes(data);
            }
            catch(Exception ex) {
                throw new Exception("Não foi possível ler o conteúdo de retorno do EVDERIX.\n" + ex.Message, ex);
            }

            if (doc == null)
            {
                throw new Exception("Não foi possível ler o conteúdo de retorno do EVDERIX.");
            }
            if (doc.GetElementsByTagName("error").Count > 0)
            {
                throw new Exception("EVDERIX Error: " + doc["error"]["detail"].InnerText);
            }

            foreach (XmlElement element in doc["success"]["content"].ChildNodes)
            {
                // A result that holds text has a text child node, so InnerXml is used and escapes
                // remain. For example, <result name="n">a&amp;b</result> yields "a&amp;b", while
                // an empty element yields an empty string.
                results.Add(element.Attributes["name"].InnerText, (element.HasChildNodes) ? element.InnerXml : element.InnerText);
            }
            
            return results;
        }
        
        /// <summary>
        /// Decodes the bytes with StreamReader, which assumes UTF-8 unless a byte-order mark says
        /// otherwise, and then parses the text. An encoding named in the XML declaration therefore
        /// plays no part in decoding, and parse errors propagate to the caller.
        /// </summary>
        public static XmlDocument GetXMLFromBytes(byte[] doc)
        {
            using (MemoryStream stream = new MemoryStream(doc))
            {
                XmlDocument xml = new XmlDocument();
                xml.XmlResolver = null;
                StreamReader reader = new StreamReader(stream);

                var xmlData = reader.ReadToEnd();
                                       
                xml.LoadXml(xmlData);

                reader.Dispose();
                stream.Dispose();

                return xml;
            }
        }

        /// <summary>
        /// Maps every param except device_id and action from its name to its InnerXml, with escapes
        /// kept. Any failure, including a repeated name, yields an empty dictionary rather than a
        /// partial one.
        /// </summary>
        public static IDictionary<string, string> extractDic(byte[] data, string attribute)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;

                    stream.Write(data, 0, data.Length);
                    stream.Position = 0;
                    doc.Load(stream);

                    if (doc != null)
                    {
                        IDictionary<string, string> responders = new Dictionary<string, string>();
                        foreach (XmlNode node in doc["params"])
                        {
                            string name = node.Attributes["name"].Value;
                            if(name=="device_id"|| name =="action")continue; 

                            string value = node.InnerXml;
                            responders.Add(name, value);
                        }
                        return responders;
                    }
                }
            }
            catch { }

            return new Dictionary<string, string>();
        }

        /// <summary>
        /// A missing parameter, unreadable XML and an empty parameter all give an empty array;
        /// otherwise the result is the param's InnerXml encoded as UTF-8.
        /// </summary>
        public static byte[] extractParam(byte[] data, string attribute)
        {
            try
            {
                return System.Text.Encoding.UTF8.GetBytes(extractParamXML(data, attribute));
            }
            catch { }
            return new byte[0];
        }

        public static string extractParamXML(byte[] data, string attribute)
        {
            try
            {
                XmlNode node = extractNode(data, attribute);
                if (node != null)
                {
                    return node.InnerXml;
                }
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// Only &amp;amp; is unescaped. For example, &lt;param name="n"&gt;a &amp;amp; b &amp;lt;
        /// c&lt;/param&gt; gives "a &amp; b &amp;lt; c", because the raw InnerXml is taken and
        /// other entities stay encoded.
        /// </summary>
        public static string extractStringParam(byte[] data, string attribute)
        {
            try
            {
                var d = extractParam(data, attribute);
                return ReplaceCaracteresScape(System.Text.Encoding.UTF8.GetString(d));
            }
            catch { }
            return string.Empty;
        }

        private static string ReplaceCaracteresScape(string v)
        {
            if (string.IsNullOrEmpty(v)) return v;
            v = v.Replace("&amp;", "&");
            return v;
        }

        /// <summary>
        /// Missing, empty, non-numeric or out-of-range values give 0. Surrounding spaces are
        /// accepted, so " 42" gives 42, while "4.5" gives 0.
        /// </summary>
        public static int extractIntParam(byte[] data, string attribute)
        {
            try
            {
                return Convert.ToInt32(extractStringParam(data, attribute));
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// Only "true" or "false", in any case, are read as booleans. Values such as "1" or "yes",
        /// and empty or missing values, all give false.
        /// </summary>
        public static bool extractBooleanParam(byte[] data, string attribute)
        {
            try
            {
                return Convert.ToBoolean(extractStringParam(data, attribute));
            }
            catch { }
            return false;
        }

        public static byte[] createOkResponse(List<ParmsAux> argsXml = null)
        {
            Dictionary<string, string> args = new Dictionary<string,string>();
            args["status"] = "OK";
            return createSuccessResponse(args, argsXml);
        }

        /// <summary>
        /// Writes args as escaped text and then each ParmsAux value as raw markup, all under
        /// success/content. A ParmsAux value that is not well-formed XML throws XmlException. Names
        /// are not deduplicated across the two sets, so a repeat makes GetResults throw.
        /// </summary>
        public static byte[] createSuccessResponse(IDictionary<string, string> args, List<ParmsAux> argsXml = null)
        {
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", "UTF-8", null));

            XmlElement node = document.CreateElement("success");
            document.AppendChild(node);

            node = document.CreateElement("content");
            document["success"].AppendChild(node);

            if (args != null)
            {
                foreach (KeyValuePair<string, string> r in args)
                {
                    node = document.CreateElement("result");
                    node.SetAttribute("name", r.Key);
                    node.InnerText = r.Value;
                    document["success"]["content"].AppendChild(node);
                }
            }

            if (argsXml != null)
            {
                foreach (ParmsAux r in argsXml)
                {
                    node = document.CreateElement("result");
                    node.SetAttribute("name", r.chave);
                    node.InnerXml = r.valor;
                    document["success"]["content"].AppendChild(node);
                }
            }

            // For createOkResponse with no extras, the text is <?xml version="1.0"
            // encoding="UTF-8"?><success><content><result
            // name="status">OK</result></content></success>.
            return System.Text.Encoding.UTF8.GetBytes(document.InnerXml);
        }

        public static byte[] createErrorResponse(string error)
        {
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", "UTF-8", null));

            XmlElement node = document.CreateElement("error");
            document.AppendChild(node);

            node = document.CreateElement("detail");
            node.InnerText = error;
            document["error"].AppendChild(node);
         
            return System.Text.Encoding.UTF8.GetBytes(document.InnerXml);
        }

        /// <summary>
        /// Inserts data as raw markup inside content, so it must be a well-formed fragment or
        /// XmlException propagates. Normalize then merges adjacent text nodes.
        /// </summary>
        public static byte[] createSuccessResponse(string data)
        {
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", "UTF-8", null));

            XmlElement node = document.CreateElement("success");
            document.AppendChild(node);

            node = document.CreateElement("content");
            document["success"].AppendChild(node);

            document["success"]["content"].InnerXml = data;

            document.Normalize();

            return System.Text.Encoding.UTF8.GetBytes(document.InnerXml);
        }

        /// <summary>
        /// Builds a params document without a declaration. A value that both starts with &lt; and
        /// ends with &gt; is parsed as markup, and any other value becomes escaped text. For
        /// example, "&lt;a/&gt;" becomes a child element, while "a&lt;b" becomes the text
        /// a&amp;lt;b. A null value, or unbalanced markup such as "&lt;a&gt;", throws.
        /// </summary>
        public static byte[] GetParamXml(Dictionary<string, string> dic)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml("<params></params>");

            if (dic != null)
            {
                foreach (string key in dic.Keys)
                {
                    XmlElement node = document.CreateElement("param");
                    node.SetAttribute("name", key);

                    if (dic[key].StartsWith("<") && dic[key].EndsWith(">"))
                    {
                        node.InnerXml = dic[key];
                    }
                    else
                    {
                        node.InnerText = dic[key];
                    }                    

                    document["params"].AppendChild(node);
                }
            }

            return System.Text.Encoding.UTF8.GetBytes(document.InnerXml);
        }

        /// <summary>
        /// Replaces the content of every param named attribute, not only the first, with value as
        /// escaped text, discarding any child markup. It returns the re-serialized document even
        /// when nothing matched. On any failure, the input array itself is returned.
        /// </summary>
        public static byte[] UpdateStringParam(byte[] data, string attribute, string value)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;

                    stream.Write(data, 0, data.Length);
                    stream.Position = 0;
                    doc.Load(stream);

                    foreach (XmlNode node in doc["params"])
                    {
                        if (node.Attributes["name"].Value == attribute) { node.InnerText = value; }
                    }

                    return System.Text.Encoding.UTF8.GetBytes(doc.InnerXml);
                }
            }
            catch { }
            return data;
        }
    }
}
