/*
 * Result codes carried in the ret attribute; XmlEnum maps the text "0" through "10" to names, so
 * ret="9" reads as EINPROGRESS, and any other text makes XmlSerializer throw.
 */
using System.Xml.Serialization;

namespace Lorrara.EVDERIX.Pager.LRSN
{
    public enum ResultCodes
    {
        [XmlEnum("0")]
        ESUCCESS = 00,
        [XmlEnum("1")]
        ELOGIN = 01,
        [XmlEnum("2")]
        ELICEXCEED = 02,
        [XmlEnum("3")]
        ELICEXPIRE = 03,
        [XmlEnum("4")]
        ESERVDOWN = 04,
        [XmlEnum("5")]
        EMAXCLIENTS = 05,
        [XmlEnum("6")]
        EINVAL = 06,
        [XmlEnum("7")]
        EOPFAIL = 07,
        [XmlEnum("8")]
        EDUP = 08,
        [XmlEnum("9")]
        EINPROGRESS = 09,
        [XmlEnum("10")]
        EFAIL = 10
    }
}
