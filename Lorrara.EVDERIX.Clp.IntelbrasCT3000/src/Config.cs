/*
 * Plain settings holder with defaults: device address, port and login. For each of four readers it
 * also holds the door number that reader watches and its flow, "E" for entry or "S" for exit.
 */
namespace Lorrara.EVDERIX.Clp.IntelbrasCT3000
{
    public class Config
    {
        public string Ip { get; set; } = "127.0.0.1";
        public ushort Porta { get; set; } = 37777;
        public string Usuario { get; set; } = "admin";
        public string Senha { get; set; } = "intelbras";
        public int CancelaRFID1 { get; set; } = 1;
        public string FluxoRFID1 { get; set; } = "E";
        public int CancelaRFID2 { get; set; } = 1;
        public string FluxoRFID2 { get; set; } = "S";
        public int CancelaRFID3 { get; set; } = 2;
        public string FluxoRFID3 { get; set; } = "E";
        public int CancelaRFID4 { get; set; } = 2;
        public string FluxoRFID4 { get; set; } = "S";
    }
}
