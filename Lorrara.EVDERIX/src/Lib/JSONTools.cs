using System.Xml;
using Newtonsoft.Json;

namespace Lorrara.EVDERIX.Lib
{
    /// <summary>
    /// Turns the service's XML replies into JSON for the REST and AMQP clients.
    /// </summary>
    public static class JSONTools
    {
        public static string XmlToJSON(XmlDocument doc)
        {
            return JsonConvert.SerializeXmlNode(doc.DocumentElement);
        }
    }
}
