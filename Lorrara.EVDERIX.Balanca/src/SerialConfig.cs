/*
 * Holds serial-port settings as plain values. Defaults are COM1 at 4800 baud, 7 data bits, 1 stop
 * bit, no parity, no handshake and a 15-second idle time. SerialReader.Open maps the integer codes
 * to SerialPort enums: stop bits 0–3, parity 0–4 and handshake 0–3. Any other code leaves the
 * SerialPort default in place.
 */
namespace Lorrara.EVDERIX.Balanca
{
    public class SerialConfig
    {
        private int _baudRate = 4800;
        private int _dataBits = 7;
        private int _idleTime = 15;
        private string _portName = "COM1";
        private int _stopBits = 1;

        public SerialConfig()
        {
            Handshake = 0;
            DtrEnable = false;
            DiscardNull = false;
            RstEnable = false;
            Parity = 0;
        }

        public string PortName
        {
            get { return _portName; }
            set {  _portName = value; }
        }

        public int BaudRate
        {
            get { return _baudRate; }
            set {  _baudRate = value; }
        }

        public int DataBits
        {
            get { return _dataBits; }
            set {  _dataBits = value; }
        }

        public int StopBits
        {
            get { return _stopBits; }
            set {  _stopBits = value; }
        }

        public int Parity { get; set; }

        /// <summary>
        /// Seconds the port stays open after a read before the idle thread closes it. 0 closes it
        /// at once, and a negative value starts no idle thread.
        /// </summary>
        public int IdleTime
        {
            get { return _idleTime; }
            set {  _idleTime = value; }
        }

        public bool RstEnable { get; set; }

        public bool DiscardNull { get; set; }

        public bool DtrEnable { get; set; }

        public int Handshake { get; set; }
    }
}
