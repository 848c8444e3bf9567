/*
 * Maps the server's LoginAck reply to the login line; BusConnect fails unless ret parses to
 * ESUCCESS.
 */
using System.Xml.Serialization;

namespace Lorrara.EVDERIX.Pager.LRSN
{
    [XmlRootAttribute(ElementName = "LoginAck")]
    public class LoginAck
    {
        [XmlAttribute(AttributeName = "ret")]
        public ResultCodes Ret { get; set; }

        [XmlAttribute(AttributeName = "services")]
        public string Services { get; set; }
    }
}
