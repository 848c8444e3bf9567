/*
 * Describes one weighing ticket as stored in the device's XML ticket file. The XmlElement
 * attributes fix each element name written and read back.
 */
using System;
using System.Xml.Serialization;

namespace Lorrara.EVDERIX.Balanca.Toledo8540Remota
{
    [Serializable]

    public class Ticket
    {
        [XmlElement("buffer")]
        public string Buffer { get; set; }

        /// <summary>
        /// Key for duplicate detection: Persist skips any ticket whose Md5 is already in the file.
        /// </summary>
        [XmlElement("md5")]
        public string Md5 { get; set; }

        [XmlElement("date")]
        public DateTime Data { get; set; }

        [XmlElement("controle")]
        public int Controle { get; set; }

        [XmlElement("cod_balanca")]
        public int CodigoBalanca { get; set; }

        [XmlElement("nr_ticket")]
        public int NumeroTicket { get; set; }

        [XmlElement("autent")]
        public int Autenticidade { get; set; }

        [XmlElement("dt_ticket")]
        public string DataTicket { get; set; }

        [XmlElement("peso")]
        public long Peso { get; set; }
    }
}
