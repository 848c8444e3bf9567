/*
 * Holds the reader's IP address and the antenna key used to look up the last tag read.
 */
namespace Lorrara.EVDERIX.RFID.WelteTraRF1000
{

    public class Config
    {
        public string Ip { get; set; }
        public string Antena { get; set; }
    }
}
