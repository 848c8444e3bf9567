/*
 * Builds and reads small XML messages of named parameters carried as UTF-8 byte arrays. The getXml
 * builders each write a params root holding one param element per value, keyed by its name
 * attribute, and return the document text as UTF-8 bytes. The extract methods go the other way:
 * they parse text or bytes, find the first child whose name attribute equals the requested key,
 * and return its inner XML, text, integer or node. extractNode2 and the methods built on it read
 * the params layout the builders write, while extractNode and extractValue read the children of a
 * content element. Every extract method that takes bytes catches all exceptions and returns an
 * empty value, null or 0 instead.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;

namespace TesteBalanca
{
    public class Util
    {
        public static SetConfigPainelIndoo instanciaSetConfig;
        public static string xmlCommand;

        /// <summary>
        /// Expects a success root with a content child and returns the InnerText of the first child
        /// whose name attribute matches, or an empty string. No exception is caught here, so a
        /// different root, a missing content element or a child without a name attribute throws to
        /// the caller.
        /// </summary>
        public static string extractValue(string data, string attribute)
        {
            XmlDocument doc = new XmlDocument();
            // A null resolver keeps the parser from fetching any external resource the text refers
            // to.
            doc.XmlResolver = null;
            doc.Load(new StringReader(data));

            foreach (XmlNode node in doc["success"]["content"])
            {
                if (node.Attributes["name"].Value == attribute)
                    return node.InnerText;
            }

            return string.Empty;  
        }

        /// <summary>
        /// Reads the params layout through extractParam2 and decodes the matched node's InnerXml,
        /// so markup is kept: a stored value a&amp;b comes back as a&amp;amp;b. A missing key gives
        /// an empty string.
        /// </summary>
        public static string extractStringParam(byte[] data, string attribute)
        {
            try
            {
                byte[] bArray = extractParam2(data, attribute);
                return Encoding.UTF8.GetString(bArray);
            }
            catch{}

            return string.Empty;
        }


        /// <summary>
        /// A missing key yields an empty string, which Convert.ToInt32 rejects with
        /// FormatException; that is caught, so both a missing and a non-numeric value give 0,
        /// indistinguishable from a stored 0. A stored "42" gives 42.
        /// </summary>
        public static int extractIntParam(byte[] data, string attribute)
        {
            try
            {
                return Convert.ToInt32(extractStringParam(data, attribute));
            }
            catch{}

            return 0;
        }


        /// <summary>
        /// Accepts any root element name and searches the children of its content child. Any
        /// failure, including malformed XML or a missing content element, returns null.
        /// </summary>
        public static XmlNode extractNode(byte[] data, string attribute)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                // Loading from a stream of the raw bytes lets XmlDocument detect the encoding from
                // a byte order mark or XML declaration rather than assuming one.
                MemoryStream msData = new MemoryStream();

                msData.Write(data, 0, data.Length);
                msData.Position = 0;

                doc.Load(msData);

                // A child without attributes or without a name attribute throws here, which ends
                // the whole search with null even if a later child would have matched.
                foreach (XmlNode node in doc.DocumentElement["content"])
                {
                    if (node.Attributes["name"].Value == attribute)
                        return node;
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Same search as extractNode, but over the direct children of a root that must be named
        /// params, which is the shape every getXml builder produces.
        /// </summary>
        public static XmlNode extractNode2(byte[] data, string attribute)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                MemoryStream msData = new MemoryStream();

                msData.Write(data, 0, data.Length);
                msData.Position = 0;

                doc.Load(msData);

                foreach (XmlNode node in doc["params"])
                {
                    if (node.Attributes["name"].Value == attribute)
                        return node;
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Returns the matched node's InnerXml re-encoded as UTF-8, so escaped characters and
        /// nested elements stay as markup; an empty array means not found or unreadable.
        /// </summary>
        public static byte[] extractParam(byte[] data, string attribute)
        {
            try
            {
                XmlNode node = extractNode(data, attribute);

                if (node != null)
                    return Encoding.UTF8.GetBytes(node.InnerXml);
            }
            catch { }

            return new byte[0];
        }

        /// <summary>
        /// String form of extractParam over the content layout; an empty string means not found or
        /// unreadable.
        /// </summary>
        public static string extractParamXML(byte[] data, string attribute)
        {
            try
            {
                XmlNode node = extractNode(data, attribute);

                if (node != null)
                    return node.InnerXml;
            }
            catch { }

            return string.Empty;
        }

        /// <summary>
        /// Byte form over the params layout; extractStringParam decodes its result back to text.
        /// </summary>
        public static byte[] extractParam2(byte[] data, string attribute)
        {
            try
            {
                XmlNode node = extractNode2(data, attribute);

                if (node != null)
                    return Encoding.UTF8.GetBytes(node.InnerXml);
            }
            catch { }

            return new byte[0];
        }

        /// <summary>
        /// Param elements are appended in argument order. Assigning InnerText escapes characters
        /// such as &lt; and &amp;, so values are stored as plain text rather than parsed as markup.
        /// </summary>
        public static byte[] getXmlSetConfigCamera(string device, string ip, string usuario, string senha, string qualidade, string altura, string largura, string cortar)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement child;

            doc.LoadXml("<params></params>");
            child = doc.CreateElement("param");
            child.SetAttribute("name", "device_id");
            child.InnerText = device;
            doc["params"].AppendChild(child);

            child = doc.CreateElement("param");
            child.SetAttribute("name", "ip");
            child.InnerText = ip;
            doc["params"].AppendChild(child);

            child = doc.CreateElement("param");
            child.SetAttribute("name", "usuario");
            child.InnerText = usuario;
            doc["params"].AppendChild(child);

            child = doc.CreateElement("param");
            child.SetAttribute("name", "senha");
            child.InnerText = senha;
            doc["params"].AppendChild(child);

            child = doc.CreateElement("param");
            child.SetAttribute("name", "qualidade");
            child.InnerText = qualidade;
            doc["params"].AppendChild(child);

            child = doc.CreateElement("param");
            child.SetAttribute("name", "altura");
            child.InnerText = altura;
            doc["params"].AppendChild(child);

            child = doc.CreateElement("param");
            child.SetAttribute("name", "largura");
            child.InnerText = largura;
            doc["params"].AppendChild(child);

            child = doc.CreateElement("param");
            child.SetAttribute("name", "cortar");
            child.InnerText = cortar;
            doc["params"].AppendChild(child);

            // InnerXml has no XML declaration, so the bytes begin directly with the params
            // element.
            return StringToUTF8ByteArray(doc.InnerXml);
        }

        

        /// <summary>
        /// Builds the same params layout with four entries, the last keyed idletime in lower case.
        /// </summary>
        public static byte[] getXmlSetConfigBalancaRemota(string device, string ip, string port, string idleTime)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement child;

            doc.LoadXml("<params></params>");
            child = doc.CreateElement("param");
            child.SetAttribute("name", "device_id");
            child.InnerText = device;
            doc["params"].AppendChild(child);

            child = doc.CreateElement("param");
            child.SetAttribute("name", "ip");
            child.InnerText = ip;
            doc["params"].AppendChild(child);

            child = doc.CreateElement("param");
            child.SetAttribute("name", "port");
            child.InnerText = port;
            doc["params"].AppendChild(child);

            child = doc.CreateElement("param");
            child.SetAttribute("name", "idletime");
            child.InnerText = idleTime;
            doc["params"].AppendChild(child);         

            return StringToUTF8ByteArray(doc.InnerXml);
        }

        /// <summary>
        /// Two-entry params message holding device_id and ip.
        /// </summary>
        public static byte[] getXmlSetConfigBalancaIP(string device, string ip)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement child;

            doc.LoadXml("<params></params>");
            child = doc.CreateElement("param");
            child.SetAttribute("name", "device_id");
            child.InnerText = device;
            doc["params"].AppendChild(child);

            child = doc.CreateElement("param");
            child.SetAttribute("name", "ip");
            child.InnerText = ip;
            doc["params"].AppendChild(child);           


            return StringToUTF8ByteArray(doc.InnerXml);
        }

        /// <summary>
        /// Two-entry params message holding device_id and canal.
        /// </summary>
        public static byte[] getXmlSetConfigCameraUSB4(string device, string canal)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement child;

            doc.LoadXml("<params></params>");
            child = doc.CreateElement("param");
            child.SetAttribute("name", "device_id");
            child.InnerText = device;
            doc["params"].AppendChild(child);

            child = doc.CreateElement("param");
            child.SetAttribute("name", "canal");
            child.InnerText = canal;
            doc["params"].AppendChild(child);

            return StringToUTF8ByteArray(doc.InnerXml);
        }

        /// <summary>
        /// Single device_id entry; getXmlCapturarImagemCamera produces identical bytes for the same
        /// argument.
        /// </summary>
        public static byte[] getXmlConfigDevice(string device)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement child;

            doc.LoadXml("<params></params>");

            child = doc.CreateElement("param");
            child.SetAttribute("name", "device_id");
            child.InnerText = device;
            doc["params"].AppendChild(child);        

            return StringToUTF8ByteArray(doc.InnerXml);
        }

        public static byte[] getXmlCapturarImagemCamera(string device)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement child;

            doc.LoadXml("<params></params>");
            child = doc.CreateElement("param");
            child.SetAttribute("name", "device_id");
            child.InnerText = device;
            doc["params"].AppendChild(child);

            return StringToUTF8ByteArray(doc.InnerXml);
        }

        /// <summary>
        /// The data entry is not stored as text but as Base64 of its UTF-8 bytes, so any characters
        /// survive the XML unchanged. For example "AB" becomes QUI=.
        /// </summary>
        public static byte[] getXmlImpressao(string device, string data)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement child;

            doc.LoadXml("<params></params>");
            child = doc.CreateElement("param");
            child.SetAttribute("name", "device_id");
            child.InnerText = device;
            doc["params"].AppendChild(child);

            child = doc.CreateElement("param");
            child.SetAttribute("name", "data");
            child.InnerText = Convert.ToBase64String(Encoding.UTF8.GetBytes(data));
            doc["params"].AppendChild(child);

            return StringToUTF8ByteArray(doc.InnerXml);
        }

        /// <summary>
        /// macros is inserted as parsed XML rather than escaped text: "&lt;m&gt;1&lt;/m&gt;"
        /// becomes a child element of the macros param. Malformed macros throw XmlException to the
        /// caller, and a null or empty value leaves the entry out entirely.
        /// </summary>
        public static byte[] getXmlSetConfigImpressora(string device, string printerName, string macros)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement child;

            doc.LoadXml("<params></params>");
            child = doc.CreateElement("param");
            child.SetAttribute("name", "device_id");
            child.InnerText = device;
            doc["params"].AppendChild(child);

            child = doc.CreateElement("param");
            child.SetAttribute("name", "printer_name");
            child.InnerText = printerName;
            doc["params"].AppendChild(child);

            if (!string.IsNullOrEmpty(macros))
            {
                child = doc.CreateElement("param");
                child.SetAttribute("name", "macros");

                XmlDocumentFragment fragment = doc.CreateDocumentFragment();
                fragment.InnerXml = macros;
                child.AppendChild(fragment);

                doc["params"].AppendChild(child);
            }

            return StringToUTF8ByteArray(doc.InnerXml);
        }

        /// <summary>
        /// GetBytes writes no byte order mark, so the output is exactly the string's UTF-8 bytes.
        /// </summary>
        public static Byte[] StringToUTF8ByteArray(String pXmlString)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetBytes(pXmlString);
        }

        /// <summary>
        /// StreamReader decodes as UTF-8 by default and drops a leading byte order mark if present,
        /// so output from StringToUTF8ByteArray round-trips to the same string.
        /// </summary>
        public static String UTF8ByteArrayToString(Byte[] doc)
        {
            System.IO.StreamReader sr = new System.IO.StreamReader(new MemoryStream(doc));
            return sr.ReadToEnd();
        }
    }
    
}
