/*
 * Holds one device record from the server's licence XML. XmlSerializer maps each property to its
 * element name when a Licenca is read from the server's response or from the encrypted local copy.
 * Device lists travel inside Licenca.Dispositivos, which the device activation and removal calls
 * return.
 */
using System;
using System.Xml.Serialization;

namespace LicenceControl.Entity
{
    public class Dispositivo
    {
        [XmlElement("createdat")]
        private DateTime createdat { get; set; }
        [XmlElement("identificator")]
        public string identificator { get; set; }
        [XmlElement("hostName")]
        public string hostName { get; set; }
        [XmlElement("soUserName")]
        public string soUserName { get; set; }
        [XmlElement("localClientAdress")]
        public string localClientAdress { get; set; }
        [XmlElement("remoteAdress")]
        public string remoteAdress { get; set; }
        [XmlElement("nomeDispositivo")]
        public string nomeDispositivo { get; set; }
        [XmlElement("nomeComponente")]
        public string nomeComponente { get; set; }
        [XmlElement("idDispositivo")]
        public string idDispositivo { get; set; }
    }
}
