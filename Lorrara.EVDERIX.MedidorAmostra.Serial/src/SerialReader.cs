/*
 * Drives a serial measuring device. setConfig parses an XML parameter payload into SerialConfig
 * and into the sample definitions held in InfoReader, and assigning Config reopens a port that was
 * open. Open builds and opens the SerialPort, and each DataReceived event reads the buffered text,
 * hands it to AmostraController.Extract, and appends any new sample to a per-device, per-day XML
 * file under Data. GetResultado polls LastAmostra for a reading newer than the call, while
 * GetHistorico and GetUltimoResultado read the daily files back. A background thread closes the
 * port after IdleTime seconds, and SerialConfig carries the port settings and their defaults.
 */
using System.IO.Ports;
using System;
using System.Text;
using Lorrara.EVDERIX.Lib;
using System.Threading;
using System.Diagnostics;
using Lorrara.EVDERIX.MedidorAmostra.Lib;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
namespace Lorrara.EVDERIX.MedidorAmostra.Serial {
    public class SerialReader : IHRFDevice {
        public string LastRead {
            get;
            set;
        }
        /// <summary>
        /// True only while a port object exists and is open; Close disposes the port and sets it to
        /// null, so after Close this reads false until the next Open.
        /// </summary>
        public bool Status {
            get {
                return _serialPort != null && _serialPort.IsOpen;
            }
        }

        public SerialConfig Config {
            get {
                return _config;
            }
            // Settings are copied into the SerialPort only in Open, so a live port is closed and
            // reopened to apply the new values; a closed port stays closed.
            set {
                bool wasConnected = Status;
                if (wasConnected)
                    Close();
                _config = value;
                if (wasConnected)
                    Open();
            }
        }



        #region Overrides

        /// <summary>
        /// An empty payload leaves both the configuration and the samples untouched. The three
        /// flags are on only when their parameter is exactly "1".
        /// </summary>
        public override void setConfig(byte[] data) {
            if (data.Length == 0)
                return; //nao recebeu uma configuracao valida

            // These parameter names match the keys written by getConfig, including "discartnull"
            // and "rtsenable" feeding RstEnable, so a configuration read back can be sent again
            // unchanged.
            var config = new SerialConfig {
                PortName = XMLTools.extractStringParam(data, "portName"),
                BaudRate = XMLTools.extractIntParam(data, "baudrate"),
                DataBits = XMLTools.extractIntParam(data, "databits"),
                StopBits = XMLTools.extractIntParam(data, "stopbits"),
                Parity = XMLTools.extractIntParam(data, "parity"),
                IdleTime = XMLTools.extractIntParam(data, "idleTime"),
                CaptureTime = XMLTools.extractIntParam(data, "captureTime"),
                WaitBuffer = XMLTools.extractIntParam(data, "waitBuffer"),
                LastHistoryTime = XMLTools.extractIntParam(data, "lastHistoryTime"),
                Handshake = XMLTools.extractIntParam(data, "handshake"),
                RstEnable = XMLTools.extractStringParam(data, "rtsenable") == "1",
                DtrEnable = XMLTools.extractStringParam(data, "dtrenable") == "1",
                DiscardNull = XMLTools.extractStringParam(data, "discartnull") == "1",
            };
            InfoReader info = new InfoReader();

            List<AmostraConfig> listAmostras = new List<AmostraConfig>();
            try {
                // The fragment is wrapped in a synthetic root so that several sibling amostra
                // elements parse as one document; each child's inner XML is then re-encoded to
                // UTF-8 so the same param extractors can read it.
                var xmlAmostras = XMLTools.extractParamXML(data, "amostras");
                var xmlload = new XmlDocument();
                xmlload.LoadXml("<amostras>" + xmlAmostras + "</amostras>");
                XmlElement params_ = xmlload["amostras"];

                if (params_ != null) {
                    foreach (XmlNode param in params_) {
                        var amostra = new AmostraConfig();
                        var xmlcontent = Encoding.UTF8.GetBytes(param.InnerXml);
                        amostra.Key = XMLTools.extractStringParam(xmlcontent, "key");
                        amostra.Delimiter = XMLTools.extractStringParam(xmlcontent, "delimiter");
                        amostra.LengthCaracters = XMLTools.extractIntParam(xmlcontent, "lengthCaracters");
                        amostra.Line = XMLTools.extractIntParam(xmlcontent, "line");
                        // A cast from int accepts any number, including values with no named
                        // member in the enum.
                        amostra.SearchPosition = (TypePosition)XMLTools.extractIntParam(xmlcontent, "searchPosition");
                        amostra.SearchText = XMLTools.extractStringParam(xmlcontent, "searchText");
                        amostra.StartIndex = XMLTools.extractIntParam(xmlcontent, "startIndex");
                        amostra.TypeSearch = (TypeSearch)XMLTools.extractIntParam(xmlcontent, "typeSearch");
                        amostra.QtdeCasasDecimaisCaptura = XMLTools.extractIntParam(xmlcontent, "qtdeCasasDecimais");
                        listAmostras.Add(amostra);
                    }
                }
            } catch {
                // ignored
            }
            // This runs even when parsing threw, so Amostras holds the samples read before the
            // failure, or an empty array when none were read; it is never null after setConfig.
            info.Amostras = listAmostras.ToArray();
            InfoReader = info;
            
            // Config is assigned last because its setter may reopen the port, and incoming data is
            // then parsed with InfoReader, which must already hold the new samples.
            Config = config;
        }

        /// <summary>
        /// After this Close, a running idle thread wakes from its sleep, finds Status false and
        /// exits.
        /// </summary>
        public override void done() {
            this.Close();
        }

        /// <summary>
        /// Output uses the same keys that setConfig reads, with flags as "1" or "0" and enums as
        /// their integer values.
        /// </summary>
        public override byte[] getConfig() {

            Dictionary <string,string> parms = new Dictionary<string,string>();
            parms["device_id"] = this.DeviceName;
            parms["portName"] = this.Config.PortName;
            parms["baudrate"] = this.Config.BaudRate.ToString();
            parms["databits"] = this.Config.DataBits.ToString();
            parms["stopbits"] = this.Config.StopBits.ToString();
            parms["parity"] = this.Config.Parity.ToString();
            parms["idleTime"] = this.Config.IdleTime.ToString();
            parms["captureTime"] = this.Config.CaptureTime.ToString();
            parms["waitBuffer"] = this.Config.WaitBuffer.ToString();
            parms["lastHistoryTime"] = this.Config.LastHistoryTime.ToString();
            parms["handshake"] = this.Config.Handshake.ToString();
            parms["rtsenable"] = this.Config.RstEnable ? "1" : "0"; 
            parms["dtrenable"] = this.Config.DtrEnable ? "1" : "0"; ;
            parms["discartnull"] = this.Config.DiscardNull ? "1" : "0"; ;
            var parmsAux = new List<ParmsAux>();
            // Before any setConfig, InfoReader.Amostras is null, and the amostras block is left
            // out of the response.
            if (InfoReader.Amostras != null) {
                var xmamostras = new StringBuilder();
                foreach (var frame in InfoReader.Amostras) {
                    xmamostras.AppendLine("<amostra><params>");
                    xmamostras.AppendLine("<param name=\"key\">" + frame.Key + "</param>");
                    xmamostras.AppendLine("<param name=\"delimiter\">" + frame.Delimiter + "</param>");
                    xmamostras.AppendLine("<param name=\"line\">" + frame.Line + "</param>");
                    xmamostras.AppendLine("<param name=\"lengthCaracters\">" + frame.LengthCaracters + "</param>");
                    xmamostras.AppendLine("<param name=\"searchPosition\">" + (int)frame.SearchPosition + "</param>");
                    xmamostras.AppendLine("<param name=\"searchText\">" + frame.SearchText + "</param>");
                    xmamostras.AppendLine("<param name=\"startIndex\">" + frame.StartIndex + "</param>");
                    xmamostras.AppendLine("<param name=\"typeSearch\">" + (int)frame.TypeSearch + "</param>");
                    xmamostras.AppendLine("<param name=\"qtdeCasasDecimais\">" + frame.QtdeCasasDecimaisCaptura + "</param>");
                    xmamostras.AppendLine("</params></amostra>");
                }
                parmsAux.Add(new ParmsAux { chave = "amostras", valor = xmamostras.ToString() });
            }
            return XMLTools.createSuccessResponse(parms, parmsAux);
        }
        #endregion

        #region Private members

        /// <summary>
        /// Starts as a default instance so that Open and getConfig work before any setConfig.
        /// </summary>
        private SerialConfig _config = new SerialConfig();
        public InfoReader InfoReader = new InfoReader();
        public string LastBuffer { get; set; }
        /// <summary>
        /// Written from the SerialPort event thread and polled by GetResultado on the caller's
        /// thread.
        /// </summary>
        public Amostra LastAmostra { get; set; }
        /// <summary>
        /// Also used as the lock object that serializes writes to the daily result file in
        /// WriteAmostra.
        /// </summary>
        private readonly AmostraController _controller = new AmostraController();
        #endregion

        #region Implement IReader
        /// <summary>
        /// Calling Close first disposes any earlier port, so repeated calls replace the port and
        /// its handler rather than adding another. Codes outside each switch below leave the
        /// SerialPort's own default for that setting.
        /// </summary>
        public void Open() {
            Close();
            _serialPort = new SerialPort { PortName = _config.PortName, BaudRate = _config.BaudRate, DataBits = _config.DataBits };

            switch (_config.StopBits) {
                case 0:
                    _serialPort.StopBits = System.IO.Ports.StopBits.None;
                    break;
                case 1:
                    _serialPort.StopBits = System.IO.Ports.StopBits.One;
                    break;
                case 2:
                    _serialPort.StopBits = System.IO.Ports.StopBits.Two;
                    break;
                case 3:
                    _serialPort.StopBits = System.IO.Ports.StopBits.OnePointFive;
                    break;
            }


            switch (_config.Parity) {
                case 0:
                    _serialPort.Parity = System.IO.Ports.Parity.None;
                    break;
                case 1:
                    _serialPort.Parity = System.IO.Ports.Parity.Odd;
                    break;
                case 2:
                    _serialPort.Parity = System.IO.Ports.Parity.Even;
                    break;
                case 3:
                    _serialPort.Parity = System.IO.Ports.Parity.Mark;
                    break;
                case 4:
                    _serialPort.Parity = System.IO.Ports.Parity.Space;
                    break;
            }
            

            _serialPort.RtsEnable = _config.RstEnable;
            _serialPort.DtrEnable = _config.DtrEnable;
            if (_config.DiscardNull)
                _serialPort.DiscardNull = true;

            switch (_config.Handshake) {
                case 0:
                    _serialPort.Handshake = Handshake.None;
                    break;
                case 1:
                    _serialPort.Handshake = Handshake.RequestToSend;
                    break;
                case 2:
                    _serialPort.Handshake = Handshake.RequestToSendXOnXOff;
                    break;
                case 3:
                    _serialPort.Handshake = Handshake.XOnXOff;
                    break;
            }

            // The handler is attached before Open so that bytes arriving right after opening are
            // handled.
            _serialPort.DataReceived += serialPort_DataReceived;
            _serialPort.Open();

            // Marks the opening time; DataReceived discards anything that arrives within
            // WaitBuffer milliseconds of it.
            _startCapture = DateTime.Now;
            
            // Starts the idle-close countdown; with IdleTime 0 this closes the port straight away.
            StartThread();
        }

        /// <summary>
        /// Runs on a SerialPort worker thread. With WaitBuffer 2500, data arriving 1 s after Open
        /// is read and thrown away. Data arriving at 3 s waits 2.5 s first, so a message sent in
        /// pieces is read as one buffer. If the port is closed during the sleep, for instance by
        /// the idle thread, ReadExisting throws InvalidOperationException, which is printed
        /// together with the step reached.
        /// </summary>
        private void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e) {
            string step = "1";
			try {
			    if (DateTime.Now.Subtract(_startCapture).TotalMilliseconds < _config.WaitBuffer) {
			        step = "2";
			        ((SerialPort) sender).ReadExisting(); // discart
			        return;
			    }
			    step = "3";
			    Thread.Sleep(_config.WaitBuffer);
			    step = "4";
			    var serialPort = (SerialPort) sender;
			    step = "5";
			    LastBuffer = serialPort.ReadExisting();
			    step = "6";
			    // A buffer from which no sample is extracted sets LastAmostra to null.
			    LastAmostra = WriteAmostra(LastBuffer);
			}
			catch (InvalidOperationException e1) {
                Console.WriteLine(@"Erro linha {0} em Lorrara.EVDERIX.MedidorAmostra.Serial.SerialReader.serialPort_DataReceived: {1}", step, e1.Message);
			}
        }



        /// <summary>
        /// Opens the port if needed, then polls every 100 ms for up to CaptureTime seconds (about
        /// 300 polls at the default of 30) for a sample stamped after the call began; older
        /// readings are ignored. Errors inside the loop are rethrown with the "Falha ao obter
        /// resultado" prefix, while a timeout throws its own message from outside the try.
        /// </summary>
        public byte[] GetResultado() {
            if (!Status)
                Start();
            if (!Status)
                throw new Exception("Dispositivo desconectado.");
            try {
                var start = DateTime.Now;
                while (DateTime.Now.Subtract(start).TotalSeconds <= Config.CaptureTime) {
                    if (LastAmostra != null && LastAmostra.data > start) {
                        var parms = new Dictionary<string, string>();
                        parms["device_id"] = this.DeviceName;
                        var parmsAux = new List<ParmsAux>();
                        lock (LastAmostra) {
                            parmsAux.Add(new ParmsAux {chave = "amostra", valor = _controller.GetXmlResultadoAmostra(LastAmostra)});
                        }
                        return XMLTools.createSuccessResponse(parms, parmsAux);
                    }
                    Thread.Sleep(100);
                }
            } catch (Exception e) {
                throw new Exception("Falha ao obter resultado: " + e.Message);
            }
            throw new Exception("Tempo de captura excedido.");
        }

        /// <summary>
        /// Reads one day's file: dias 0 or below means today, and dias 2 means the file dated two
        /// days earlier. When the controller returns null, the response holds the device id and no
        /// samples.
        /// </summary>
        public byte[] GetHistorico(byte[] data) {
            var parms = new Dictionary<string, string>();
            parms["device_id"] = this.DeviceName;
            var parmsAux = new List<ParmsAux>();
            var dias = XMLTools.extractIntParam(data, "dias");
            var pathFileTotal = GetFileName(dias);

            var resultList = _controller.DeserializeFromXml(pathFileTotal);
            if (resultList != null) {
                foreach (var result in resultList) {
                    parmsAux.Add(new ParmsAux { chave = "amostra", valor = _controller.GetXmlResultadoAmostra(result) });
                }
            }

            return XMLTools.createSuccessResponse(parms, parmsAux);
        }
        /// <summary>
        /// The lock serializes Close calls made by the idle thread and by the actions. The port is
        /// disposed and nulled so that Status reads false and Open builds a fresh port.
        /// </summary>
        public void Close() {
            lock (this) {
                if (_serialPort != null) {
                    if (_serialPort.IsOpen) {
                        _serialPort.Close();
                    }

                    _serialPort.Dispose();
                    _serialPort = null;
                }
            }
        }

        public override void init() {
        }

        /// <summary>
        /// Stops the idle thread; if the port is already open, the countdown restarts from a full
        /// IdleTime. Otherwise Open is tried up to four times while the port stays closed, and any
        /// exception from Open reaches the caller.
        /// </summary>
        public void Start() {
            DisposeThread();
            if (Status)
                StartThread();
            for (var i = 0; (!Status && i < 4); i++) {
                if (i > 3)
                    throw new Exception("Não foi possível abrir a porta.");
                Open();
            }
        }

        public string GetInstanceName() {
            return DeviceName;
        }

        public void SetInstanceName(string name) {
          DeviceName = name;
        }
        #endregion
        #region Thread
        /// <summary>
        /// Thread configuration
        /// </summary>
        private Thread _threadClose;

        /// <summary>
        /// Interrupting makes the thread's Thread.Sleep throw ThreadInterruptedException, which
        /// ThreadedCloseWork logs. The reference is dropped without waiting for the thread to end.
        /// </summary>
        public void DisposeThread() {
            if ((_threadClose != null) && _threadClose.IsAlive) {
                _threadClose.Interrupt();
            }
            _threadClose = null;
        }
        /// <summary>
        /// IdleTime 0 closes the port at once, a negative value starts no thread so the port stays
        /// open until closed explicitly, and a positive value starts a background thread that does
        /// not keep the process alive.
        /// </summary>
        public void StartThread() {
            DisposeThread();

            if (_config.IdleTime == 0) {
                Close();
                return;
            }
            if (_config.IdleTime > 0) {
                _threadClose = new Thread(ThreadedCloseWork) { IsBackground = true, Priority = ThreadPriority.BelowNormal };
                _threadClose.Start();
            }
        }
        /// <summary>
        /// With IdleTime 60, the port closes 60 s after Open or Start unless Start is called again,
        /// which interrupts this thread and starts a new countdown. IdleTime is read from _config
        /// on each pass, and the loop ends once Status turns false.
        /// </summary>
        private void ThreadedCloseWork() {
            
            try {
                while (Status) {
                    if (_config.IdleTime > 0) {
                        Thread.Sleep(_config.IdleTime * 1000);
                    }
                    Close();
                }
            } catch (ThreadInterruptedException exc) { 
                Logger.Log("Lorrara.EVDERIX.MedidorAmostra.Serial.SerialReader", "ThreadedCloseWork", exc, EventLogEntryType.Error);
            } 
        }
        #endregion

        #region Private members

        /// <summary>
        /// {0} is the date formatted as ddMMyyyy and {1} is the device name, giving one file per
        /// device per day.
        /// </summary>
        public const string NM_FILE_DATE = @"EVDERIX_MedidorUmidade_Resultados_{1}_{0}.xml";
        private SerialPort _serialPort;
        private DateTime _startCapture;

        /// <summary>
        /// The path is relative to the current working directory, and Data is created on first use.
        /// Invalid characters are replaced with "_" in the file name only, before the directory
        /// prefix is added, so the separator survives.
        /// </summary>
        private string GetFileName(int dias = 0) {
            if (!System.IO.Directory.Exists("Data")) {
                System.IO.Directory.CreateDirectory("Data");
            }
            var dateh = DateTime.Now;
            if (dias > 0)
                dateh = dateh.AddDays(dias * -1);
            var fileName = String.Format(NM_FILE_DATE, dateh.ToString("ddMMyyyy"), DeviceName);
            return @"Data\" + _controller.RemoveInvalidFilePathCharacters(fileName, "_");
        }

        /// <summary>
        /// Samples come from the current InfoReader definitions. Non-null results go into today's
        /// file under a lock, so two DataReceived handlers cannot interleave the read, append and
        /// write steps.
        /// </summary>
        private Amostra WriteAmostra(string buffer) {
            var result = _controller.Extract(buffer, InfoReader.Amostras);
            
            if (result != null) {
                lock (_controller) {
                    Persist(result, GetFileName());
                }
            }
            return result;
        }

        /// <summary>
        /// The whole file is read and rewritten for each new sample. A sample whose md5 is already
        /// present is skipped, so the same reading received twice is stored once.
        /// </summary>
        public void Persist(Amostra amostra, string fileName) {
            var resultList = _controller.DeserializeFromXml(fileName);
            if (!resultList.Exists(x => x.md5 == amostra.md5)) {
                resultList.Add(amostra);
                _controller.SerializeToXml(resultList, fileName);
            }
        }

        /// <summary>
        /// Returns the newest sample in today's file stamped within the last LastHistoryTime
        /// minutes; with 5, a call at 10:07 accepts samples from 10:02 on. Only today's file is
        /// searched, so readings from before midnight are not found, and no match throws.
        /// </summary>
        internal byte[] GetUltimoResultado() {
            var parms = new Dictionary<string, string>();
            parms["device_id"] = this.DeviceName;
            var parmsAux = new List<ParmsAux>();
            var pathFile = GetFileName();

            var result = _controller.DeserializeFromXml(pathFile).Where(x => x.data >= DateTime.Now.AddMinutes(_config.LastHistoryTime * -1)).OrderByDescending(x => x.data).FirstOrDefault();
            if (result == null) {
                throw new Exception("Resultado nao encontrado.");
            }
            parmsAux.Add(new ParmsAux { chave = "amostra", valor = _controller.GetXmlResultadoAmostra(result) });
            return XMLTools.createSuccessResponse(parms, parmsAux);
        }
        #endregion
    }

    /// <summary>
    /// StopBits 1 maps to One, and Parity 0 and Handshake 0 map to None in Open.
    /// </summary>
    public class SerialConfig {
        public SerialConfig() {
            Handshake = 0; 
            DtrEnable = false; 
            DiscardNull = false; 
            RstEnable = false; 
            Parity = 0;
        }

        private string _portName = "COM1";
        public string PortName {
            get { return _portName; }
            set { _portName = value; }
        }

        private int _baudRate = 4800;
        public int BaudRate {
            get { return _baudRate; }
            set { _baudRate = value; }
        }

        private int _dataBits = 7;
        public int DataBits {
            get { return _dataBits; }
            set { _dataBits = value; }
        }

        private int _stopBits = 1;
        public int StopBits {
            get { return _stopBits; }
            set { _stopBits = value; }
        }

        public int Parity { get; set; }

        /// <summary>
        /// Seconds; the idle thread sleeps IdleTime * 1000 milliseconds before closing the port.
        /// </summary>
        private int _idleTime = 60;
        public int IdleTime {
            get { return _idleTime; }
            set { _idleTime = value; }
        }

        /// <summary>
        /// Seconds that GetResultado waits for a new sample.
        /// </summary>
        private int _captureTime = 30;
        public int CaptureTime {
            get { return _captureTime; }
            set { _captureTime = value; }
        }

        /// <summary>
        /// Milliseconds: both the quiet period after Open and the pause before each read.
        /// </summary>
        private int _waitBuffer = 2500;
        public int WaitBuffer {
            get { return _waitBuffer; }
            set { _waitBuffer = value; }
        }


        /// <summary>
        /// Minutes back from now that GetUltimoResultado accepts.
        /// </summary>
        private int _lastHistoryTime = 5;

        public int LastHistoryTime {
            get { return _lastHistoryTime; }
            set { _lastHistoryTime = value; }
        }

        public bool RstEnable { get; set; }
        public bool DiscardNull { get; set; }
        public bool DtrEnable { get; set; }
        public int Handshake { get; set; }
    }
}
