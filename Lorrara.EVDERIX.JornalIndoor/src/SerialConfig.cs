/*
 * Holds the serial settings a reader uses when it opens its port. The defaults are COM1, 38400
 * baud, 8 data bits, stop-bit code 2, no parity, RTS and DTR on, handshake code 1 and a 15-second
 * idle time. StopBits, Parity and Handshake are stored as integers and cast to the System.IO.Ports
 * enums only when the port is opened, so an out-of-range value fails there rather than when it is
 * set.
 */
using System;
using System.IO.Ports;

namespace Lorrara.EVDERIX.JornalIndoor
{
    public class SerialConfig
    {
        private String _portName = "COM1";
        private int _baudRate = 38400;
        private int _dataBits = 8;
        /// <summary>
        /// Raw System.IO.Ports.StopBits value: 0 None, 1 One, 2 Two, 3 OnePointFive. SerialPort
        /// rejects None when the port is opened.
        /// </summary>
        private int _stopBits = 2;
        /// <summary>
        /// Seconds the port stays open after SET_STATUS before the reader's background thread
        /// closes it. A value of 0 closes the port at once, and a negative value starts no timer.
        /// </summary>
        private int _idleTime = 15;
        private bool _rtsEnable = true;
        private bool _dtrEnable = true;
        private int _handshake = 1;

        public String PortName
        {
            get
            {
                return _portName;
            }
            set
            {
                _portName = value;
            }
        }

        public int BaudRate
        {
            get
            {
                return _baudRate;
            }
            set
            {
                _baudRate = value;
            }
        }

        public int DataBits
        {
            get
            {
                return _dataBits;
            }
            set
            {
                _dataBits = value;
            }
        }

        public int StopBits
        {
            get
            {
                return _stopBits;
            }
            set
            {
                _stopBits = value;
            }
        }

        /// <summary>
        /// Valores:
        /// Enum Parity: {None - 0, Odd - 1, Even - 2, Mark - 3, Space - 4} 
        /// </summary>
        public Int32 Parity { get; set; }

        public int IdleTime
        {
            get
            {
                return _idleTime;
            }
            set
            {
                _idleTime = value;
            }
        }

        public SerialConfig()
        {
            // Parity 0 becomes Parity.None when SerialReader.Open casts it.
            this.Parity = 0;
        }

        public bool DtrEnable
        {
            get
            {
                return _dtrEnable;
            }
            set
            {
                _dtrEnable = value;
            }
        }

        /// <summary>
        /// Valores:
        /// Enum Handshake: {None - 0, RequestToSend- 1, RequestToSendXOnXOff - 2, XOnXOff - 3} 
        /// </summary>
        public int Handshake
        {
            get
            {
                return _handshake;
            }
            set
            {
                _handshake = value;
            }
        }

        public bool RtsEnable
        {
            get
            {
                return _rtsEnable;
            }
            set
            {
                _rtsEnable = value;
            }
        }
    }
}
