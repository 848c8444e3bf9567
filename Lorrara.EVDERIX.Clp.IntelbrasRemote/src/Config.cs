/*
 * Holds the controller connection settings and the names of its outputs and sensors;
 * ModbusIPIntelbrasRemote.setConfig overwrites every field from an XML payload, getConfig reports
 * them back, and BusConnect reads Ip, Porta, usuario and senha to open the socket and log in.
 */
using System.Net.NetworkInformation;

namespace Lorrara.EVDERIX.Clp.IntelbrasRemote
{
    public class Config
    {
        /// <summary>
        /// An id of 0 counts as unset: getConfig reports it as an empty string instead of 0.
        /// </summary>
        public int idMip1000Rfid1 { get; set; }
        public int idMip1000Rfid2 { get; set; }
        public int idMip1000Rfid3 { get; set; }
        public int idMip1000Rfid4 { get; set; }
        public int idMip1000Rfid5 { get; set; }
        public string Ip { get; set; } = "localhost";
        public ushort Porta { get; set; } = 5000;
        public string usuario { get; set; } = "";
        public string senha { get; set; } = "";
        public string saidaCancela1 { get; set; } = "";
        public string saidaCancela2 { get; set; } = "";
        public string saidaCancela3 { get; set; } = "";
        public string sensorAbertaCancela1 { get; set; } = "";
        public string sensorAbertaCancela2 { get; set; } = "";
        public string sensorAbertaCancela3 { get; set; } = "";
        public string sensorFechadaCancela1 { get; set; } = "";
        public string sensorFechadaCancela2 { get; set; } = "";
        public string sensorFechadaCancela3 { get; set; } = "";
        public string sensor1 { get; set; } = "";
        public string sensor2 { get; set; } = "";
        public string sensor3 { get; set; } = "";
    }
}
