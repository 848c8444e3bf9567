/*
 * Connects to a sample meter over TCP, extracts samples from the text it sends, and stores them in
 * one XML file per device per day. Setting Config closes any connection and opens a new one. Open
 * then starts a background receive task and, when IdleTime is positive, a second task that drops
 * the connection after IdleTime seconds. The receive task updates LastBuffer and LastAmostra and
 * persists each extracted sample. GetResultado polls LastAmostra, while GetHistorico and
 * GetUltimoResultado read the daily files back. Close, locked on the instance, is the common stop
 * point for setup, teardown and the idle task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lorrara.EVDERIX.Lib;
using Thread = System.Threading.Thread;
using Lorrara.EVDERIX.MedidorAmostra.Lib;
using System.Xml;

namespace Lorrara.EVDERIX.MedidorAmostra.Ip
{
    public class IpReader : IHRFDevice
    {
        /// <summary>
        /// {0} is the date as ddMMyyyy and {1} the device name, e.g. device "M1" on 5 March 2024
        /// gives EVDERIX_MedidorUmidadeIp_Resultados_M1_05032024.xml.
        /// </summary>
        public const string NM_FILE_DATE = "EVDERIX_MedidorUmidadeIp_Resultados_{1}_{0}.xml";


        /// <summary>
        /// Extracts samples and serializes and deserializes the daily files. It also serves as the
        /// lock object for file writes.
        /// </summary>
        private readonly AmostraController _controller = new AmostraController();

        public InfoReader InfoReader = new InfoReader();


        /// <summary>
        /// Null whenever the device is closed; Status is derived from this field.
        /// </summary>
        private TcpClient _tcpClient;
        private SerialConfig _config = new SerialConfig();
        /// <summary>
        /// Set on every Open. ReceiveBytes ignores incoming data until WaitBuffer milliseconds have
        /// passed since this moment.
        /// </summary>
        private DateTime _startCapture;
        private Task _taskClose;
        private Task _taskCapture;
        
        public override void setConfig(byte[] data)
        {  
            // Runs before the empty-data check, so an empty request leaves the device disconnected
            // with its previous settings.
            Close();

            if (data.Length == 0)
                return;

            // This local hides the field of the same name. It reaches the field only through the
            // Config setter at the end of the method.
            SerialConfig _config = new SerialConfig()
            {
                PortName = XMLTools.extractStringParam(data, "portName"),
                IdleTime = XMLTools.extractIntParam(data, "idleTime"),
                CaptureTime = XMLTools.extractIntParam(data, "captureTime"),
                WaitBuffer = XMLTools.extractIntParam(data, "waitBuffer"),
                LastHistoryTime = XMLTools.extractIntParam(data, "lastHistoryTime"),
            };

            InfoReader reader = new InfoReader();
            List<AmostraConfig> amostraConfigs  = new List<AmostraConfig>();
            // A malformed amostras fragment does not fail the call. Samples parsed before the
            // error are kept, and the rest are dropped.
            try
            {
                
                string xml = XMLTools.extractParamXML(data, "amostras");
                XmlDocument doc = new XmlDocument();
                // The fragment holds several sibling amostra elements, so it is wrapped in a
                // single root to make it a valid document.
                doc.LoadXml("<amostras>" + xml + "</amostras>");
                XmlElement root = doc["amostras"];
                if (root != null)
                    foreach (XmlNode node in root)
                    {
                        AmostraConfig amostraConfig = new AmostraConfig();
                        // Each child's inner XML is converted back to bytes so the same XMLTools
                        // parameter readers can parse one sample.
                        byte[] dataAmostra = System.Text.Encoding.UTF8.GetBytes(node.InnerXml);
                        amostraConfig.Key = XMLTools.extractStringParam(dataAmostra, "key");
                        amostraConfig.Delimiter = XMLTools.extractStringParam(dataAmostra, "delimiter");
                        amostraConfig.LengthCaracters = XMLTools.extractIntParam(dataAmostra, "lengthCaracters");
                        amostraConfig.Line = XMLTools.extractIntParam(dataAmostra, "line");
                        // Enum values arrive as integers and are cast without range checks.
                        amostraConfig.SearchPosition = (TypePosition)XMLTools.extractIntParam(dataAmostra, "searchPosition");
                        amostraConfig.SearchText = XMLTools.extractStringParam(dataAmostra, "searchText");
                        amostraConfig.StartIndex = XMLTools.extractIntParam(dataAmostra, "startIndex");
                        amostraConfig.TypeSearch = (TypeSearch)XMLTools.extractIntParam(dataAmostra, "typeSearch");
                        amostraConfig.QtdeCasasDecimaisCaptura = XMLTools.extractIntParam(dataAmostra, "qtdeCasasDecimais");
                        amostraConfigs.Add(amostraConfig);
                    }
            }
            catch
            {
                
            }
            

             // The rules are replaced before Config is assigned, so the receive task started by
             // the reconnect already uses the new rules.
             reader.Amostras = amostraConfigs.ToArray();
            this.InfoReader = reader;
            Config = _config;
        }

        public override void done()
        {
            Close();
        }

        public override byte[] getConfig()
        {
            Dictionary<string, string> response = new Dictionary<string, string>();
            response["device_id"] = DeviceName;
            response["portName"] = Config.PortName;
            response["idleTime"] = Config.IdleTime.ToString();
            response["captureTime"] = Config.CaptureTime.ToString();
            response["waitBuffer"] = Config.WaitBuffer.ToString();
            response["lastHistoryTime"] = Config.LastHistoryTime.ToString();
            List<ParmsAux> parmsAux = new List<ParmsAux>();
            // Before the first setConfig, Amostras is null and the response has no amostras
            // parameter.
            if (InfoReader.Amostras != null)
            {
                // Builds the same amostra, params and param name layout that setConfig parses, so
                // a GET_CONFIG reply can be sent back as SET_CONFIG.
                StringBuilder sb = new StringBuilder();
                foreach (var amostra in InfoReader.Amostras)
                {
                    sb.AppendLine("<amostra><params>");
                    sb.AppendLine("<param name=\"key\">" + amostra.Key + "</param>");
                    sb.AppendLine("<param name=\"delimiter\">" + amostra.Delimiter + "</param>");
                    sb.AppendLine("<param name=\"line\">" + amostra.Line + "</param>");
                    sb.AppendLine("<param name=\"lengthCaracters\">" + amostra.LengthCaracters + "</param>");
                    sb.AppendLine("<param name=\"searchPosition\">" + (int)amostra.SearchPosition + "</param>");
                    sb.AppendLine("<param name=\"searchText\">" + amostra.SearchText + "</param>");
                    sb.AppendLine("<param name=\"startIndex\">" + amostra.StartIndex + "</param>");
                    sb.AppendLine("<param name=\"typeSearch\">" + (int)amostra.TypeSearch + "</param>");
                    sb.AppendLine("<param name=\"qtdeCasasDecimais\">" + amostra.QtdeCasasDecimaisCaptura + "</param>");
                    sb.AppendLine("</params></amostra>");
                }
                parmsAux.Add(new ParmsAux() { chave = "amostras", valor = sb.ToString() });
            }
            
            return XMLTools.createSuccessResponse(response, parmsAux);
        }

        public string LastRead { get; set; }

        public bool Status => _tcpClient != null && _tcpClient.Connected;

        /// <summary>
        /// Assigning Config always reconnects: it closes first, then opens with the new values.
        /// </summary>
        public SerialConfig Config
        {
            get => _config;
            set
            {
                Close();
                _config = value;               
                Open();
            }
        }

        public string LastBuffer { get; set; }

        public Lib.Amostra LastAmostra { get; set; }
        
        /// <summary>
        /// PortName must be "host:port". Without a colon, parts[1] throws. The TcpClient
        /// constructor connects synchronously and throws if the host refuses the connection.
        /// </summary>
        public void Open()
        {
            Close();
                string[] parts = _config.PortName.Split(':');
                _tcpClient = new TcpClient(parts[0], Convert.ToInt32(parts[1]));
                _startCapture = DateTime.Now;
                StartThread();
        }

        public byte[] GetResultado()
        {
            // A closed device gets one Start (up to four connect attempts) before the call gives
            // up as disconnected.
            if (!Status)
                this.Start();
            if (!Status)
                throw new Exception("Dispositivo desconectado.");
            try
            {
                DateTime datetimeCaptura = DateTime.Now;
                // Polls every 100 ms. With CaptureTime 30, that is about 300 checks before the
                // timeout exception.
                while (DateTime.Now.Subtract(datetimeCaptura).TotalSeconds <= Config.CaptureTime)
                {
                    if (LastAmostra != null)
                    {
                        // Only a sample stamped after this call began is returned, so an older
                        // reading is never reported as the new result.
                        if (LastAmostra.data > datetimeCaptura)
                        {
                            var response = new System.Collections.Generic.Dictionary<string, string>();
                            response["device_id"] = DeviceName;
                            List<ParmsAux> parms = new List<ParmsAux>();
                            // The lock on the sample object keeps the XML from being built while
                            // another thread that locks the same object is using it.
                            lock (LastAmostra)
                            {
                                parms.Add(new ParmsAux() { chave = "amostra", valor = _controller.GetXmlResultadoAmostra(LastAmostra) });
                            }

                            return XMLTools.createSuccessResponse(response, parms);
                            
                        }
                    }
                    System.Threading.Thread.Sleep(100);
                }                
            }
            catch (Exception ex)
            {
                // Any failure inside the loop is rethrown as a plain Exception that carries only
                // the original message.
                throw new Exception("Falha ao obter resultado: " + ex.Message);
            }

            throw new Exception("Tempo de captura excedido.");

        }

        public byte[] GetHistorico(byte[] data)
        {
            var response = new System.Collections.Generic.Dictionary<string, string>();
            response["device_id"] = DeviceName;

            List<ParmsAux> parms = new List<ParmsAux>();
            var dias = XMLTools.extractIntParam(data, "dias");
            // Negative or zero dias selects today. For example, 2 selects the file dated two days
            // before today in ddMMyyyy form.
            var fileName = GetFileName(dias);
            var amostras = (this._controller.DeserializeFromXml(fileName));
            if (amostras != null)
                foreach (var amostra in amostras)
                {
                    parms.Add(new ParmsAux() { chave = "amostra", valor = _controller.GetXmlResultadoAmostra(amostra) });
                }
            return XMLTools.createSuccessResponse(response, parms);
        }

        public void Close()
        {           
            // Monitor locks are reentrant, so ThreadedCloseWork can call Close while it already
            // holds this lock.
            lock (this)
            {
                DisposeTaskCapture();
                if (_tcpClient == null)
                    return;
                else if (_tcpClient.Connected)
                {
                    this._tcpClient.Close();
                }
                _tcpClient = null;
            }
            

        }

        public override void init()
        {

        }

        /// <summary>
        /// Loops while Status is false, for at most four Open calls. Exceptions from Open leave the
        /// loop at once.
        /// </summary>
        public void Start()
        {
            DisposeThread();
            for (int tentativa = 0; !Status && tentativa < 4; tentativa++)
            {
                if (tentativa > 3)
                    throw new Exception("Não foi possível abrir a porta.");
                Open();
            }
        }

        public string GetInstanceName()
        {
            return this.DeviceName;
        }

        public void SetInstanceName(string name)
        {
            this.DeviceName = name;
        }

        /// <summary>
        /// Drops both background task references. Neither task is stopped directly; each one ends
        /// when its own loop condition fails.
        /// </summary>
        public void DisposeThread()
        {
            DisposeTaskCapture();
            if (_taskClose != null && _taskClose.Status == TaskStatus.Running)
            {
                try
                {
                    _taskClose.Dispose();
                }
                catch
                {

                }
            }
            _taskClose = null;
        }


        private void DisposeTaskCapture()
        {
            // Calling Task.Dispose on a running task throws InvalidOperationException, which is
            // swallowed here. After that only the reference is cleared.
            if (_taskCapture != null && _taskCapture.Status == TaskStatus.Running)
            {
                try
                {
                    _taskCapture.Dispose();
                }
                catch
                {

                }
            }
            _taskCapture = null;
        }
        /// <summary>
        /// With IdleTime 0, the connection is closed right after the receive task starts. A
        /// negative IdleTime keeps it open with no idle close.
        /// </summary>
        public void StartThread()
        {
            DisposeThread();
            _taskCapture = new Task(ReceiveBytes);
            _taskCapture.Start();
            if (_config.IdleTime == 0)
            {
                Close();
            }
            else if (_config.IdleTime > 0)
            {
                _taskClose = new Task(ThreadedCloseWork);
                _taskClose.Start();
            }
        }

      private void ReceiveBytes()
        {
            try
            {
                byte[] bytes;
                // Ends as soon as the connection closes, because Status is read on every pass.
                while (Thread.CurrentThread.IsAlive && Status)
                {                
                    // With WaitBuffer 2500, no data is read until 2.5 s after Open. Until then the
                    // loop spins without sleeping.
                    if (DateTime.Now.Subtract(_startCapture).TotalMilliseconds >= this._config.WaitBuffer)
                    {
                        if (_tcpClient == null)
                            return;
                        if (_tcpClient.Available != 0)
                        {
                            // The extra wait of WaitBuffer milliseconds lets the rest of a message
                            // arrive. Available is read again afterwards, so the buffer covers
                            // everything queued by then.
                            Thread.Sleep(_config.WaitBuffer);
                            if (_tcpClient == null)
                                return;
                            bytes = new byte[this._tcpClient.Available];
                            LastBuffer = Receive(this._tcpClient.Client, bytes, 0, bytes.Length, 3000);
                            // LastAmostra becomes null when the buffer yields no sample, which
                            // hides any earlier result from GetResultado.
                            LastAmostra = WriteAmostra(LastBuffer);

                        }
                    }
                }
            }
            catch (ThreadInterruptedException ex)
            {
                Logger.Log("Lorrara.EVDERIX.MedidorAmostra.Ip.IpReader", "ReceiveBytes", ex, EventLogEntryType.Error);
            }
            
        }

        /// <summary>
        /// Returns the first nonempty UTF-8 decode of the bytes received so far, or null once the
        /// deadline passes.
        /// </summary>
        public string Receive(Socket socket, byte[] buffer, int offset, int size, int timeout)
        {
            int pos = Environment.TickCount;
            int received = 0;            
            string fullData = string.Empty;
            // TickCount is in milliseconds, while Socket.Poll takes microseconds. A timeout of
            // 3000 therefore gives a 3 s overall deadline made of 3 ms polls.
            while (Environment.TickCount <= (int)((long)pos + timeout))
            {
                try
                {
                    if (socket.Poll(timeout, SelectMode.SelectRead))
                    {
                        received += socket.Receive(buffer, offset + received, size - received, SocketFlags.None);                        
                        // Returns on the first nonempty text.
                        fullData = Encoding.UTF8.GetString(buffer, 0, received);
                        if(!String.IsNullOrEmpty(fullData))
                            return fullData;
                    }
                }
                catch (SocketException ex)
                {
                    // Would-block, pending and no-buffer errors are treated as transient and
                    // retried after 5 ms. Every other socket error propagates.
                    if (ex.SocketErrorCode != SocketError.WouldBlock
                        && ex.SocketErrorCode != SocketError.IOPending
                        && ex.SocketErrorCode != SocketError.NoBufferSpaceAvailable)
                    {
                        throw;
                    }
                    else
                    {
                        Thread.Sleep(5);
                    }
                }

                // Stops when the buffer is full, even if the decoded text is empty.
                if (received >= size)
                    return fullData;
            }

            return null;
        }
        /// <summary>
        /// With IdleTime 60, this task closes a connection 60 s after it was opened, whether or not
        /// data is flowing.
        /// </summary>
        private void ThreadedCloseWork()
        {
            try
            {
                TcpClient client = _tcpClient;
                // The captured client lets the task exit once a reconnect replaces _tcpClient, so
                // it never closes a newer connection.
                while (Status && _tcpClient == client)
                {
                    if (_config.IdleTime > 0)
                    {
                        Thread.Sleep(_config.IdleTime * 1000);
                    }
                    lock (this)
                    {
                        if (_tcpClient == client)
                            Close();
                    }
                }
            }
            catch (ThreadInterruptedException ex)
            {
                Logger.Log("Lorrara.EVDERIX.MedidorAmostra.Ip", "ThreadedCloseWork", ex, EventLogEntryType.Error);
            }
        }

        private string GetFileName(int dias = 0)
        {
            if (!Directory.Exists("Data"))
                Directory.CreateDirectory("Data");
            DateTime datetime = DateTime.Now;
            if (dias > 0)
                datetime = datetime.AddDays((dias*-1));
            var fileName = string.Format(NM_FILE_DATE, datetime.ToString("ddMMyyyy"), DeviceName);
           
            // The path is relative to the process working directory. The file name has invalid
            // characters replaced by underscores.
            return "Data\\" + _controller.RemoveInvalidFilePathCharacters(fileName, "_");
        }
        private Lib.Amostra WriteAmostra(string buffer)
        {
            var amostra = this._controller.Extract(buffer, this.InfoReader.Amostras);
            if(amostra != null)
            {
                // The lock on the controller serializes the read-modify-write of the daily file
                // for every caller that takes this lock.
                lock (this._controller)
                {
                    Persist(amostra, this.GetFileName());
                }                
            }
            return amostra;
           

        }

        /// <summary>
        /// Rereads the whole file, appends the sample only if no stored sample has the same md5,
        /// and rewrites the file. Repeated buffers therefore add nothing.
        /// </summary>
        public void Persist(Lib.Amostra amostra, string fileName)
        {
            var lista = this._controller.DeserializeFromXml(fileName);
            if (!lista.Exists(x => x.md5 == amostra.md5))
            {
                lista.Add(amostra);
                this._controller.SerializeToXml(lista, fileName);
            }           
        }

        internal byte[] GetUltimoResultado()
        {
            var response = new System.Collections.Generic.Dictionary<string, string>();
            response["device_id"] = DeviceName;

            List<ParmsAux> parms = new List<ParmsAux>();
            var fileName = GetFileName();
            // With LastHistoryTime 5, only today's samples from the last five minutes qualify, and
            // the newest of them is returned.
            var amostra = _controller.DeserializeFromXml(fileName).Where(x=> x.data >= DateTime.Now.AddMinutes( (_config.LastHistoryTime * -1))).OrderByDescending(x => x.data).FirstOrDefault();
            if (amostra != null)
            {
                parms.Add(new ParmsAux() { chave = "amostra", valor = _controller.GetXmlResultadoAmostra(amostra) });
                return XMLTools.createSuccessResponse(response, parms);
            }
            throw new Exception("Resultado nao encontrado.");
        }
    }
}
