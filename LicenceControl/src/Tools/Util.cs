using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using System.Xml.Serialization;

namespace LicenceControl.Tools
{
    /// <summary>
    /// XML (de)serialization of the licence entities and machine facts sent to the licence server.
    /// </summary>
    public static class Util
    {
        public enum TipoValidacaoUsuario { QUANTIA_LOGADO, VOLUME_CADASTRO }

        /// <summary>
        /// Set when the configuration dialog has just written the licence configuration.
        /// </summary>
        public static bool ConfigExecuted { get; set; }

        public static object LoadObjectFromXml(string content, Type tipoObj)
        {
            using (var reader = new StringReader(content))
                return new XmlSerializer(tipoObj).Deserialize(reader);
        }

        public static XmlDocument LoadXmlFromObject(object obj)
        {
            var doc = new XmlDocument();
            using (var writer = new StringWriter())
            {
                new XmlSerializer(obj.GetType()).Serialize(writer, obj);
                doc.LoadXml(writer.ToString());
            }
            return doc;
        }

        public static string GetIP()
        {
            var ip = Dns.GetHostAddresses(Dns.GetHostName())
                        .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
            return (ip ?? IPAddress.Loopback).ToString();
        }
    }
}
