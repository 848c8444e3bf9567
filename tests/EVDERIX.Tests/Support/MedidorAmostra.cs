using System.Linq;

namespace EVDERIX.Tests.Support
{
    /// <summary>The sample meters' (007, 034) extraction rules for the SampleMeter stand-in's printout, and reading samples back.</summary>
    public static class MedidorAmostra
    {
        public const string Amostras =
            "<amostra><params><param name=\"key\">amostra</param><param name=\"typeSearch\">1</param><param name=\"searchText\">AMOSTRA:</param></params></amostra>" +
            "<amostra><params><param name=\"key\">umidade</param><param name=\"typeSearch\">1</param><param name=\"searchText\">UMIDADE:</param>" +
            "<param name=\"delimiter\">%</param><param name=\"qtdeCasasDecimais\">2</param></params></amostra>" +
            "<amostra><params><param name=\"key\">temperatura</param><param name=\"typeSearch\">0</param><param name=\"line\">4</param>" +
            "<param name=\"startIndex\">13</param><param name=\"lengthCaracters\">4</param></params></amostra>";

        /// <summary>The named value of every amostra result in the reply, in order.</summary>
        public static string[] Values(Reply reply, string name)
        {
            return reply.Xml.SelectNodes("/success/content/result[@name='amostra']/param[@name='" + name + "']").Cast<System.Xml.XmlNode>().Select(n => n.InnerText).ToArray();
        }
    }
}
