/*
 * Holds the TCP endpoint of the controller, defaulting to localhost on port 502, the standard
 * Modbus TCP port.
 */
namespace Lorrara.EVDERIX.Clp.Capital
{
    public class Config
    {
        private string ip = "localhost";
        private ushort porta = 502;

        public string Ip
        {
            get { return ip; }
            set { ip = value; }
        }

        public ushort Porta
        {
            get { return porta; }
            set { porta = value; }
        }
    }
}
