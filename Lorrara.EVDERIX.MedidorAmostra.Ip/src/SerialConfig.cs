/*
 * Connection settings and sample rules for IpReader. SerialConfig holds the values that setConfig
 * reads from a request, and InfoReader holds the extraction rules passed to the controller.
 */
using System.Net.Sockets;

namespace Lorrara.EVDERIX.MedidorAmostra.Ip
{
    public class SerialConfig
    {
        /// <summary>
        /// Open and the background tasks of IpReader read PortName, IdleTime, CaptureTime,
        /// WaitBuffer and LastHistoryTime. The remaining fields only keep their defaults.
        /// </summary>
        private string _portName = "COM1";
        private int _baudRate = 4800;
        private int _dataBits = 7;
        private int _stopBits = 1;
        /// <summary>
        /// In seconds. It is the delay before the idle task closes a connection. 0 closes right
        /// after open, and a negative value disables idle closing.
        /// </summary>
        private int _idleTime = 60;
        /// <summary>
        /// In seconds. It is how long GetResultado waits for a new sample.
        /// </summary>
        private int _captureTime = 30;
        /// <summary>
        /// In milliseconds. It is the initial quiet period after Open and also the pause before
        /// each read.
        /// </summary>
        private int _waitBuffer = 2500;
        /// <summary>
        /// In minutes. It is how far back GetUltimoResultado looks in today's file.
        /// </summary>
        private int _lastHistoryTime = 5;


        public SerialConfig()
        {
            Handshake = 0;
            DtrEnable = false;
            DiscardNull = false;
            RstEnable = false;
            Parity = 0;         
        }        

        public string PortName { get => this._portName; set => this._portName = value; }
        public int BaudRate { get => _baudRate; set => _baudRate = value; }
        public int DataBits { get => _dataBits; set => _dataBits = value; }
        public int StopBits { get => _stopBits; set => _stopBits = value; }
        public int Parity { get; set; }
        public int IdleTime { get => _idleTime; set => _idleTime = value; }
        public int CaptureTime { get => _captureTime; set => _captureTime = value
                ; }
        public int WaitBuffer { get => _waitBuffer; set => _waitBuffer = value; }
        public int LastHistoryTime { get => _lastHistoryTime; set => _lastHistoryTime = value; }
        public bool RstEnable { get; set; }
        public bool DiscardNull { get; set; }
        public bool DtrEnable { get; set; }
        public int Handshake { get; set; }
       
    }

    /// <summary>
    /// Holds the sample extraction rules. setConfig replaces the whole object, and the receive task
    /// passes its array to the controller's Extract.
    /// </summary>
    public class InfoReader
    {
        public Lib.AmostraConfig[] Amostras { get; set; }
    }

}
