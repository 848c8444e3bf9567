/*
 * Drives a serial scale. It opens a SerialPort from a SerialConfig, reads until enough frames are
 * buffered, and hands them to InfoReader to extract a stable weight. ReadLine, Open and Close lock
 * on the instance to serialise port access. After each successful read, a background thread closes
 * the port once IdleTime seconds pass, so the next read reopens it on demand. setConfig replaces
 * the port settings and the InfoReader together and reopens the port.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Balanca
{
    public class SerialReader : IHRFDevice
    {
        public string LastRead { get; set; }
        /// <summary>
        /// Replaced as a whole by setConfig. ReadLine uses its settings and copies its
        /// FormattedBuffer after each read.
        /// </summary>
        public InfoReader InfoReader = new InfoReader();
        /// <summary>
        /// True only while a port object exists and is open. Close sets the object to null, so a
        /// closed port reports false.
        /// </summary>
        public bool Status { get { return _serialPort != null && _serialPort.IsOpen; } }
        private Thread _threadClose;
        private SerialConfig _config = new SerialConfig();
        public SerialConfig Config
        {
            get { return _config; }
            // Setting closes the current port, stores the new value, then opens a new port with
            // it. If Open throws, the new settings are already stored.
            set
            {
                Close();
                _config = value;
                Open();
            }
        }
        /// <summary>
        /// An empty request changes nothing. Otherwise every field comes from the request through
        /// XMLTools, so absent values take what those helpers return rather than SerialConfig's
        /// defaults.
        /// </summary>
        public override void setConfig(byte[] data)
        {
            if (data.Length == 0)
                return;

            var config = new SerialConfig
            {
                PortName = XMLTools.extractStringParam(data, "portName"),
                BaudRate = XMLTools.extractIntParam(data, "baudrate"),
                DataBits = XMLTools.extractIntParam(data, "databits"),
                StopBits = XMLTools.extractIntParam(data, "stopbits"),
                Parity = XMLTools.extractIntParam(data, "parity"),
                IdleTime = XMLTools.extractIntParam(data, "idleTime"),
                Handshake = XMLTools.extractIntParam(data, "handshake"),
                RstEnable = XMLTools.extractStringParam(data, "rtsenable") == "1",
                DtrEnable = XMLTools.extractStringParam(data, "dtrenable") == "1",
                DiscardNull = XMLTools.extractStringParam(data, "discartnull") == "1"
            };

            var infoReader = new InfoReader
                {
                    Delimiter = XMLTools.extractIntParam(data, "delimiter"),
                    InitialPos = XMLTools.extractIntParam(data, "initialPos"),
                    Length = XMLTools.extractIntParam(data, "length"),
                    SecurityReads = XMLTools.extractIntParam(data, "securityReads"),
                    DelimiterRegex = XMLTools.extractStringParam(data, "delimiterRegex")
                };

            try
            {
                // delimiterLength is optional: a non-positive value, or an exception while
                // extracting it, falls back to 30 characters per frame.
                infoReader.DelimiterLength = XMLTools.extractIntParam(data, "delimiterLength");
                if (infoReader.DelimiterLength <= 0)
                    infoReader.DelimiterLength = 30;
            }
            catch
            {
                infoReader.DelimiterLength = 30;
            }

            // Config reopens the port before InfoReader is replaced, so if Open throws, the
            // previous InfoReader stays in use.
            Config = config;

            InfoReader = infoReader;
           }
        public override void done()
        {
            Close();
        }
        
        /// <summary>
        /// Uses the same field names that setConfig reads, including "rtsenable" and "discartnull",
        /// so its output carries every setting setConfig accepts.
        /// </summary>
        public override byte[] getConfig()
        {

            var parts = new System.Collections.Generic.Dictionary<string, string>();

            parts["device_id"] = DeviceName;
            parts["portName"] = Config.PortName;
            parts["baudrate"] = Config.BaudRate.ToString();
            parts["databits"] = Config.DataBits.ToString();
            parts["stopbits"] = Config.StopBits.ToString();
            parts["parity"] = Config.Parity.ToString();
            parts["idleTime"] = Config.IdleTime.ToString();
            parts["handshake"] = Config.Handshake.ToString();
            parts["rtsenable"] = Config.RstEnable ? "1" : "0";
            parts["dtrenable"] = Config.DtrEnable ? "1" : "0";
            parts["discartnull"] = Config.DiscardNull ? "1" : "0";
            parts["delimiter"] = InfoReader.Delimiter.ToString();
            parts["initialPos"] = InfoReader.InitialPos.ToString();
            parts["length"] = InfoReader.Length.ToString();
            parts["securityReads"] = InfoReader.SecurityReads.ToString();
            parts["delimiterLength"] = InfoReader.DelimiterLength.ToString();
            parts["delimiterRegex"] = InfoReader.DelimiterRegex;

            return XMLTools.createSuccessResponse(parts);
        }

        public void SetStatus(byte[] data)
        {
            if (data.Length == 0)
                return;

            // Only "1" opens the port; any other value, or none, closes it. Opening first cancels
            // a pending idle close and then arms a new one, so an explicitly opened port still
            // closes after IdleTime.
            var status = XMLTools.extractStringParam(data, "status");
            if (!string.IsNullOrEmpty(status) && status.Equals("1"))
            {
                DisposeThread();
                Open();
                StartThread();
            }
            else
                Close();
        }

        /// <summary>
        /// Returns InfoReader's verdict, which is the weight when stable and a message otherwise.
        /// The newest extracted weight is passed out through pesoLido. It also records LastRead,
        /// LastBuffer and LastFormattedBuffer, which CAPTURAR_PESO copies into its reply.
        /// </summary>
        internal string ReadLine(out string pesoLido)
        {
            pesoLido = null;
            // The lock keeps concurrent reads from interleaving with Open/Close. The idle-close
            // thread is stopped first so it cannot close the port mid-read.
            lock (this)
            {
                DisposeThread();
                int contadorOpen = 0;
                string result = "";

                // Open rethrows when the port cannot be opened, and this loop sits outside the try
                // below, so that exception reaches the caller unwrapped.
                while (!Status && contadorOpen < 4)
                {
                    if (contadorOpen > 3)
                        throw new Exception("Não foi possível abrir a porta.");
                    Open();
                    contadorOpen++;
                }

                if (!string.IsNullOrEmpty(result)) return result;
                try
                {
                    string readBuffer = "";
                    int securityCount = 0;
                    int countError = 0;

                    // Reads until SecurityReads + 2 frames are present or the buffer exceeds that
                    // many times DelimiterLength. For example, with 4 reads and length 30, it
                    // stops at six frames or beyond 180 characters.
                    while (securityCount < InfoReader.SecurityReads + 2 && readBuffer.Length <= (InfoReader.SecurityReads + 2) * InfoReader.DelimiterLength)
                    {
                        var data = _serialPort.ReadExisting();
                        readBuffer += data;

                        if (string.IsNullOrEmpty(data))
                        {
                            // 500 empty polls 10 ms apart, about five seconds of silence, close
                            // the port and fail the read. Any received data resets the count.
                            if (countError >= 500)
                            {
                                Close();
                                throw new Exception("A porta não está enviando dados.");
                            }
                            countError++;
                            Thread.Sleep(10);
                        }
                        else
                        {
                            countError = 0;
                            // Counts frames with the same splitting rule that InfoReader.GetInfo
                            // uses, so reaching the count here meets GetInfo's minimum.
                            securityCount = (!string.IsNullOrEmpty(InfoReader.DelimiterRegex) ? Regex.Split(readBuffer, InfoReader.DelimiterRegex).Where(x => !string.IsNullOrEmpty(x)).ToArray() : readBuffer.Split(new[] { (char)InfoReader.Delimiter }, StringSplitOptions.RemoveEmptyEntries)).Length;
                            // Data that splits into no pieces, for example only delimiter
                            // characters, aborts the read.
                            if (securityCount == 0)
                                throw new Exception("O delimitador não foi encontrado nos dados enviados.");
                        }
                    }
                    result = InfoReader.GetInfo(readBuffer, out pesoLido);
                    LastRead = result;

                    LastBuffer = readBuffer;
                    LastFormattedBuffer = InfoReader.FormattedBuffer;
                    // Re-arms the idle close only after a successful read; on failure the catch
                    // closes the port instead.
                    StartThread();
                }
                catch (Exception e)
                {
                    Close();
                    // Every failure inside the try, including the no-data and no-delimiter cases,
                    // is rethrown wrapped, with the inner message appended.
                    throw new Exception("Erro ao realizar leitura da porta.\nExceção interna:\n" + e.Message, e);
                }
                return result;
            }
        }

        public string LastBuffer { get; set; }

        public string LastFormattedBuffer { get; set; }

        public void Open()
        {
            // Any existing port is disposed first; Close takes the same lock, which the reentrant
            // Monitor allows when Open is called from ReadLine.
            Close();
            lock (this)
            {
                _serialPort = new SerialPort
                {
                    PortName = _config.PortName,
                    BaudRate = _config.BaudRate,
                    DataBits = _config.DataBits,
                    ReadBufferSize = 1000
                };

                // Integer codes outside the listed cases leave SerialPort's own default for that
                // setting.
                switch (_config.StopBits)
                {
                    case 0: _serialPort.StopBits = StopBits.None;
                        break;
                    case 1: _serialPort.StopBits = StopBits.One;
                        break;
                    case 2: _serialPort.StopBits = StopBits.Two;
                        break;
                    case 3: _serialPort.StopBits = StopBits.OnePointFive;
                        break;
                }

                switch (_config.Parity)
                {
                    case 0: _serialPort.Parity = Parity.None;
                        break;
                    case 1: _serialPort.Parity = Parity.Odd;
                        break;
                    case 2: _serialPort.Parity = Parity.Even;
                        break;
                    case 3: _serialPort.Parity = Parity.Mark;
                        break;
                    case 4: _serialPort.Parity = Parity.Space;
                        break;
                }

                _serialPort.RtsEnable = _config.RstEnable;
                _serialPort.DtrEnable = _config.DtrEnable;
                // DiscardNull is only turned on here; a false setting leaves the new SerialPort's
                // default.
                if (_config.DiscardNull)
                    _serialPort.DiscardNull = true;

                switch (_config.Handshake)
                {
                    case 0: _serialPort.Handshake = Handshake.None;
                        break;
                    case 1: _serialPort.Handshake = Handshake.RequestToSend;
                        break;
                    case 2: _serialPort.Handshake = Handshake.RequestToSendXOnXOff;
                        break;
                    case 3: _serialPort.Handshake = Handshake.XOnXOff;
                        break;

                }
                try
                {
                    _serialPort.Open();
                }
                catch (Exception ex)
                {
                    // Logs and disposes the half-built port before rethrowing, so Status reads
                    // false after a failed open.
                    Logger.Log("Lorrara.EVDERIX.Balanca.SerialReader", "Open", ex, EventLogEntryType.Error);
                    Close();
                    throw;
                }
            }
        }

        /// <summary>
        /// Does nothing when there is no port. Otherwise it closes the port if open, disposes it
        /// and clears the field, which is what makes Status false.
        /// </summary>
        public void Close()
        {
            lock (this)
            {
                if (_serialPort == null) return;
                if (_serialPort.IsOpen)
                    _serialPort.Close();
                _serialPort.Dispose();
                _serialPort = null;
            }
        }

        public override void init()
        {
        }

        public string GetInstanceName()
        {
            return DeviceName;
        }

        public void SetInstanceName(string name)
        {
            DeviceName = name;
        }

        /// <summary>
        /// Interrupting makes the thread's Sleep throw ThreadInterruptedException, ending it
        /// without closing the port. The reference is dropped either way.
        /// </summary>
        public void DisposeThread()
        {
            if (_threadClose != null && _threadClose.IsAlive)
                _threadClose.Interrupt();
            _threadClose = null;
        }

        public void StartThread()
        {
            DisposeThread();
            // IdleTime 0 closes the port right after each read; a negative value starts no thread,
            // leaving the port open until closed otherwise.
            if (_config.IdleTime == 0)
            {
                Close();
                return;
            }

            if (_config.IdleTime > 0)
            {
                _threadClose = new Thread(ThreadedCloseWork)
                {
                    IsBackground = true,
                    Priority = ThreadPriority.BelowNormal
                };
                _threadClose.Start();
            }
        }

        /// <summary>
        /// Sleeps IdleTime seconds and then closes the port. Because Close makes Status false, the
        /// loop ends after one pass. An interrupt during the sleep is logged as an error and leaves
        /// the port open.
        /// </summary>
        private void ThreadedCloseWork()
        {
            try
            {
                while (Status)
                {
                    if (_config.IdleTime > 0)
                        Thread.Sleep(_config.IdleTime * 1000);
                    Close();
                }
            }
            catch (ThreadInterruptedException tiEx)
            {
                Logger.Log("Lorrara.EVDERIX.Balanca.SerialReader", "ThreadedCloseWork", tiEx, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Created by Open and set to null by Close, both of which change it only under lock(this).
        /// </summary>
        private SerialPort _serialPort;
        
    }
}
