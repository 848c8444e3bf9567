/*
 * Maps the greeting line the server sends right after a connect, read as an LRSN element;
 * BusConnect checks only its login attribute and sends credentials when it reads "passwd".
 */
using System.Xml.Serialization;

namespace Lorrara.EVDERIX.Pager.LRSN
{
    [XmlRootAttribute(ElementName = "LRSN")]
    public class LRSN
    {
        [XmlAttribute(AttributeName = "services")]
        public string Services { get; set; }

        [XmlAttribute(AttributeName = "device")]
        public string Device { get; set; }

        [XmlAttribute(AttributeName = "hwver")]
        public string Hwver { get; set; }

        [XmlAttribute(AttributeName = "swver")]
        public string Swver { get; set; }

        [XmlAttribute(AttributeName = "login")]
        public string Login { get; set; }

    }
}
