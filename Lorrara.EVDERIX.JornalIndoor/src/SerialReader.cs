/*
 * Sends text messages to a device over a serial port. Open builds a SerialPort from the current
 * SerialConfig and opens it, and Close disposes it. Assigning Config closes the port, swaps the
 * settings and reopens. PutLine writes a header frame, then the message wrapped in start and end
 * frames, and closes the port afterwards. SetStatus opens the port and starts a background thread
 * that closes it again after IdleTime seconds; PutLine and SetStatus stop any earlier thread
 * first.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Text;
using System.Threading;
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.JornalIndoor
{
    public class SerialReader : IHRFDevice
    {
        private SerialConfig _config = new SerialConfig();
        /// <summary>
        /// Background thread that closes the port after the idle time; null when no timer is
        /// pending.
        /// </summary>
        private Thread _threadClose;
        public String LastRead { get; set; }
        public bool Status { get { return _serialPort != null && _serialPort.IsOpen; } }
        public SerialConfig Config
        {
            get
            {
                return _config;
            }
            // Assigning a config always reopens the port. If Open throws, _config has already been
            // replaced.
            set
            {
                Close();
                _config = value;
                Open();
            }
        }

        /// <summary>
        /// Hex-encoded frames, turned into text by GetStringAsc just before writing.
        /// </summary>
        private const String ASC_HEADER = "1B4E0148000A0F020B020E3304";
        private const String ASC_BODY_START = "1B4E0152012005000000000000000000000000000000000000000000000000000000000000000040";
        private const String ASC_BODY_END = "000A04";

        internal void PutLine(String mensagem)
        {
            // Locking the instance makes concurrent messages wait their turn. Open and Close take
            // the same lock again, which works because C# monitors are reentrant.
            lock (this)
            {
                // Stops any pending idle-close thread; the port is closed at the end of this
                // method anyway.
                DisposeThread();

                // Up to four open attempts. An exception from Open leaves the loop at once and
                // propagates out of PutLine.
                int v = 0;
                while (!Status && v < 4)
                {
                    this.Open();
                    v++;
                }

                try
                {
                    this._serialPort.Write(GetStringAsc(ASC_HEADER));
                    // Waits 200 ms after each frame, before the next write and before closing.
                    Thread.Sleep(200);
                    this._serialPort.Write(GetStringAsc(ASC_BODY_START) + mensagem + GetStringAsc(ASC_BODY_END));
                    Thread.Sleep(200);
                    // The port is closed after every message, whether the write succeeded or
                    // failed.
                    this.Close();
                }
                catch (Exception e)
                {
                    this.Close();
                    // Wraps the failure in a Portuguese message and keeps the original as the
                    // inner exception.
                    throw new Exception("Erro ao realizar leitura da porta (JornalIndoor).\nExceção interna:\n" + e.Message, e);
                }
            }
        }

        /// <summary>
        /// Turns a hex string into text two digits per byte; for example "414243" becomes "ABC".
        /// Odd-length input throws, and a non-hex pair makes Convert.ToByte throw FormatException.
        /// ASCII decoding turns bytes above 127 into '?'.
        /// </summary>
        private String GetStringAsc(String input)
        {
            if (input.Length % 2 != 0)
            {
                throw new ArgumentException("input");
            }

            var output = new byte[input.Length / 2];
            for (var i = 0; i < input.Length; i += 2)
            {
                var s = input.Substring(i, 2);
                output[i / 2] = Convert.ToByte(s, 16);
            }

            return Encoding.ASCII.GetString(output);
        }

        #region Connections

        /// <summary>
        /// Close first releases any existing port, so each Open starts with a new SerialPort.
        /// </summary>
        public void Open()
        {
            Close();
            lock (this)
            {
                _serialPort = new SerialPort
                {
                    PortName = _config.PortName,
                    BaudRate = _config.BaudRate,
                    DataBits = _config.DataBits,
                    ReadBufferSize = 1000,
                    DtrEnable = _config.DtrEnable,
                    RtsEnable = _config.RtsEnable
                };

                try
                {
                    // Each setting is applied separately so the error names the bad one. The cast
                    // itself does not fail; SerialPort's setter rejects undefined values, and
                    // StopBits 0 is rejected too.
                    _serialPort.StopBits = (StopBits)_config.StopBits;
                }
                catch (Exception e)
                {
                    throw new Exception("StopBits inválido: " + _config.StopBits, e);
                }

                try
                {
                    _serialPort.Parity = (Parity)_config.Parity;
                }
                catch (Exception e)
                {
                    throw new Exception("Parity inválido: " + _config.Parity, e);
                }

                try
                {
                    _serialPort.Handshake = (Handshake)_config.Handshake;
                }
                catch (Exception e)
                {
                    throw new Exception("Handshake inválido: " + _config.Handshake, e);
                }


                // Incoming data is only written to the console.
                _serialPort.DataReceived += serialPort_DataReceived;
                _serialPort.Open();
            }
        }

        void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort port = sender as SerialPort;
            if (port == null)
            {
                return;
            }

            try
            {
                Console.WriteLine(port.ReadExisting());
            }
            catch (InvalidOperationException)
            {
                // The port was closed while the event was being handled.
            }

        }

        /// <summary>
        /// Does nothing when no port exists, so it can be called more than once; afterwards Status
        /// is false.
        /// </summary>
        public void Close()
        {
            lock (this)
            {
                if (_serialPort == null)
                    return;

                if (_serialPort.IsOpen)
                {
                    _serialPort.Close();
                }
                _serialPort.Dispose();
                _serialPort = null;
            }
        }

        #endregion Connections

        private SerialPort _serialPort;

        /// <summary>
        /// Nothing to prepare here; the port is opened only by setConfig, SetStatus or PutLine.
        /// </summary>
        public override void init()
        {

        }

        public override void setConfig(byte[] data)
        {
            // An empty request keeps the current configuration and the current port state.
            if (data.Length == 0)
            {
                return;
            }

            // All nine settings are overwritten from the request; the constructor defaults do not
            // carry over.
            SerialConfig conf = new SerialConfig
            {
                PortName = XMLTools.extractStringParam(data, "portName"),
                BaudRate = XMLTools.extractIntParam(data, "baudrate"),
                DataBits = XMLTools.extractIntParam(data, "databits"),
                StopBits = XMLTools.extractIntParam(data, "stopbits"),
                RtsEnable = XMLTools.extractBooleanParam(data, "rtsEnable"),
                DtrEnable = XMLTools.extractBooleanParam(data, "dtrEnable"),
                Handshake = XMLTools.extractIntParam(data, "handshake"),
                Parity = XMLTools.extractIntParam(data, "parity"),
                IdleTime = XMLTools.extractIntParam(data, "idleTime")
            };

            // Goes through the Config setter, which closes and reopens the port with the new
            // settings.
            this.Config = conf;
        }

        /// <summary>
        /// The idle-close thread is not stopped here, but it ends after its current sleep because
        /// Status is then false.
        /// </summary>
        public override void done()
        {
            this.Close();
        }

        /// <summary>
        /// Reports the settings held in Config, not those of the open port. Booleans are formatted
        /// as True or False.
        /// </summary>
        public override byte[] getConfig()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            dic["device_id"] = this.DeviceName;
            dic["portName"] = Config.PortName;
            dic["baudrate"] = Config.BaudRate.ToString();
            dic["databits"] = Config.DataBits.ToString();
            dic["stopbits"] = Config.StopBits.ToString();
            dic["parity"] = Config.Parity.ToString();
            dic["dtrEnable"] = Config.DtrEnable.ToString();
            dic["rtsEnable"] = Config.RtsEnable.ToString();
            dic["handshake"] = Config.Handshake.ToString();
            dic["idleTime"] = Config.IdleTime.ToString();

            return XMLTools.createSuccessResponse(dic);
        }

        public void SetStatus(Byte[] data)
        {
            if (data.Length == 0)
            {
                return;
            }

            string status = XMLTools.extractStringParam(data, "status");

            // Only the exact string "1" opens the port; anything else, including an empty or
            // missing status, closes it.
            if (!string.IsNullOrEmpty(status) && status.Equals("1"))
            {
                // The old timer is stopped, then the port is reopened, then a new timer starts, so
                // an earlier timer cannot close the newly opened port.
                DisposeThread();
                Open();
                StartThread();
            }
            else
            {
                Close();
            }
        }


        public InfoReader InfoReader = new InfoReader();


        public string GetInstanceName()
        {
            return this.DeviceName;
        }

        public void SetInstanceName(String name)
        {
            this.DeviceName = name;
        }

        #region Thread

        /// <summary>
        /// Interrupting a sleeping timer thread raises ThreadInterruptedException inside it, which
        /// ThreadedCloseWork catches and logs. The field is cleared whether or not the thread was
        /// alive.
        /// </summary>
        public void DisposeThread()
        {
            if (this._threadClose != null && this._threadClose.IsAlive)
            {
                this._threadClose.Interrupt();
            }

            this._threadClose = null;
        }

        public void StartThread()
        {
            DisposeThread();

            // IdleTime 0 closes the port at once; a negative value leaves it open with no timer.
            if (_config.IdleTime == 0)
            {
                Close();
                return;
            }

            if (_config.IdleTime > 0)
            {
                // A background thread, so it does not keep the process alive.
                this._threadClose = new Thread(new ThreadStart(this.ThreadedCloseWork))
                {
                    IsBackground = true,
                    Priority = ThreadPriority.BelowNormal
                };
                this._threadClose.Start();
            }
        }

        private void ThreadedCloseWork()
        {
            try
            {
                // Sleeps IdleTime seconds and then closes the port; for example, with 15 the port
                // closes about 15 s after SetStatus. Status is then normally false, so the loop
                // ends after one pass. If the port is already closed when the thread starts, it
                // exits without sleeping.
                while (this.Status)
                {
                    if (_config.IdleTime > 0)
                    {
                        Thread.Sleep(_config.IdleTime * 1000);
                    }
                    this.Close();
                }
            }
            catch (ThreadInterruptedException en)
            {
                Logger.Log("Lorrara.EVDERIX.JornalIndoor.SerialReader", "ThreadedCloseWork", en, EventLogEntryType.Error);
            }
        }

        #endregion Thread
    }
}
