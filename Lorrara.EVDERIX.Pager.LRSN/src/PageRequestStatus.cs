/*
 * Maps each PageRequestStatus line read after a page request; EnviaComandoPager compares id with
 * the pager and checks ret.
 */
using System.Xml.Serialization;

namespace Lorrara.EVDERIX.Pager.LRSN
{
    [XmlRootAttribute(ElementName = "PageRequestStatus")]
    public class PageRequestStatus
    {
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }

        [XmlAttribute(AttributeName = "ret")]
        public ResultCodes Ret { get; set; }
    }
}
