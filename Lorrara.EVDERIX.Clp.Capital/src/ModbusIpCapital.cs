using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using Lorrara.EVDERIX.Lib;
using System.Diagnostics;

namespace Lorrara.EVDERIX.Clp.Capital
{
    /// <summary>
    /// Shared TCP link to the PLC. Writes and status polling lock on Config; every device built in
    /// init sends through this one connection.
    /// </summary>
    public class ModbusIpCapital : IHRFDevice
    {
        public static string ModbusInstanceName = "CLPCapital";

        public Config Config = new Config();

        /// <summary>
        /// Two-character reply values read at a position by GetStatus; only ABERTO counts as open.
        /// </summary>
        public const string ABERTO = "48";
        public const string FECHADO = "49";

        // Total de milisegundos para efetuar um comando de STATUS
        public const int TOTAL_MILISEGUNDOS_STATUS = 1000;

        // Total de milisegundos para efetuar um comando de leitura
        public const int TOTAL_MILISEGUNDOS_TIMEOUT = 20000;

        private TcpClient _tcpClient;
        private StreamReader _sr;
        private Stream _s;

        private DateTime _lastDate = DateTime.MinValue;
        private string _lastRead;

        private Thread _threadClose;

        #region Methods of IHRFDevice

        /// <summary>
        /// Creates one instance of each concrete ICapital type in this assembly and registers it
        /// under GetDeviceName; a duplicate name keeps the last one.
        /// </summary>
        public override void init()
        {
            base.init();

            foreach (Type type in Assembly.GetAssembly(typeof(ModbusIpCapital)).GetTypes().Where(x => x.GetInterface(typeof(ICapital).FullName) != null))
            {
                if (!type.IsAbstract)
                {
                    ICapital instance = Activator.CreateInstance(type) as ICapital;

                    //verifica se o objeto instanciado é IHRFDevice
                    if (instance is IHRFDevice)
                    {

                        instance.SetModbus(this);

                        IHRFDevice device = (IHRFDevice)instance;

                        device.DeviceName = instance.GetDeviceName();

                        Devices[instance.GetDeviceName()] = device;
                    }

                }
            }
        }
        #endregion

        /// <summary>
        /// Reads one line; if it is null, empty or shorter than 6 characters, it reads one more
        /// line and returns that without checking it.
        /// </summary>
        public string ReadLine()
        {
            BusConnect();

            string result = _sr.ReadLine();

            if (string.IsNullOrEmpty (result) || result.Length < 6)
            {
                return _sr.ReadLine();
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// Uses the cached line if it is under 1000 ms old. Otherwise it polls until three reads in
        /// a row agree at posicao, or throws after 20000 ms.
        /// </summary>
        public bool GetStatus(int posicao)
        {
            lock (Config)
            {
                string val = _lastRead;

                // para os comandos para os comandos de STATUS verificar o tempo anterior
                if (IsValidStatus())
                {
                    return GeResultStatus(posicao, val);
                }

                int interacao = 0;

                DateTime countInicio = DateTime.Now;

                while (interacao <= 2)
                    {
                        // Faz o Sleep para pegar o status do modbus
                    System.Threading.Thread.Sleep(Capital.TEMPO_SLEEP);

                    val = ReadLine();

                    if (!string.IsNullOrEmpty(_lastRead))
                    {
                        // A change at posicao between reads restarts the count of matching reads.
                        if (!val.Substring(posicao, 2).Equals(_lastRead.Substring(posicao, 2)))
                        {
                            if (interacao > 0)
                            {
                                interacao = 0;
                            }
                            
                        }
                    }

                    _lastRead = val;
                        _lastDate = DateTime.Now;

                        interacao ++;

                        if (DateTime.Now.Subtract(countInicio).TotalMilliseconds > TOTAL_MILISEGUNDOS_TIMEOUT)
                        {
                            throw new Exception("tempo excedido leitura dos dados (timeout " + TOTAL_MILISEGUNDOS_TIMEOUT + " milisegundos)");
                        }
                    }

                return GeResultStatus(posicao, val);
            }
        }

        /// <summary>
        /// True when the two characters at posicao equal ABERTO; for example 48 gives true.
        /// </summary>
        private static bool GeResultStatus(int posicao, string status)
        {
            return status.Substring(posicao, 2).Equals(ABERTO);
        }

       #region IsValidStatus
        /// <summary>
        /// Verifica o tempo da última execução para garantir o correto funcionamento
        /// </summary>
        /// <returns></returns>
        private bool IsValidStatus()
        {
            if (string.IsNullOrEmpty (_lastRead))
            {
                return false;
            }

            if (_lastDate == DateTime.MinValue)
            {
                return false;
            }

            // Para os comandos de status pentente, checa a ultima execução com antecedência JÁ que não está sendo resetardo no ACK
            if (DateTime.Now.Subtract(_lastDate).TotalMilliseconds > TOTAL_MILISEGUNDOS_STATUS)
            {
                return false;
            }

            return true;
        } 
        #endregion

        /// <summary>
        /// Clears _lastDate so the next GetStatus reads fresh data instead of the cache.
        /// </summary>
        public void WriteLine(char valor)
        {
            lock (Config)
            {
                // Reseta o tempo para garantir a leitura do próximo comando
                _lastDate = DateTime.MinValue;

            BusConnect();

            byte[] envio = Encoding.ASCII.GetBytes(valor.ToString());

            foreach (byte b in envio)
            {
                _s.WriteByte(b);
                }
            }
            }

        /// <summary>
        /// Sends the command and returns the next reply line; the write and the read share one lock.
        /// </summary>
        public string WriteFromHexReadReturn(string hex)
        {
            hex = hex.Replace(" ", "");

            lock (Config)
            {
                WriteLineHex(hex);

                return ReadLine();
            }
        }

        public void WriteLineHex(string valor)
        {
            lock (Config)
            {
                // Reseta o tempo para garantir a leitura do próximo comando
                _lastDate = DateTime.MinValue;

                BusConnect();

                byte[] envio = FromHex(valor);

                foreach (byte b in envio)
                {
                    _s.WriteByte(b);
                }
            }
        }

        /// <summary>
        /// Empty data leaves the settings as they are. Otherwise the close thread is stopped so the
        /// next connect uses the new ip and port.
        /// </summary>
        public override void setConfig(byte[] data)
        {
            if (data.Length == 0) return;

            DisposeThread();
            BusDisconnect();

            Config.Ip = XMLTools.extractStringParam(data, "ip");
            Config.Porta = (UInt16)XMLTools.extractIntParam(data, "porta");
        }

        public override byte[] getConfig()
        {
            IDictionary<string, string> config = new Dictionary<string, string>();

            config["device_id"] = this.DeviceName;
            config["ip"] = this.Config.Ip;
            config["porta"] = Convert.ToString(this.Config.Porta);

            return XMLTools.createSuccessResponse(config, null);
        }

        /// <summary>
        /// Property que informa o status da conexão TCP
        /// </summary>
        public bool Status
        {
            get { return (_tcpClient != null ? _tcpClient.Connected : false); }
        }

        /// <summary>
        /// Conexao TCP com o CLP
        /// </summary>
        internal void BusConnect()
        {
            if (!Status)
            {
                DisposeThread();

                _tcpClient = new TcpClient(Config.Ip, Config.Porta);
                // The close thread waits for the same lock as a read, so a silent device must not block a read forever.
                _tcpClient.ReceiveTimeout = TOTAL_MILISEGUNDOS_TIMEOUT;
                _s = _tcpClient.GetStream();
                _sr = new StreamReader(_s);

                StartThread();
            }
            else
            {
                _sr.DiscardBufferedData ();
            }
        }

        /// <summary>
        /// Desconexao TCP com o CLP
        /// </summary>
        internal void BusDisconnect()
        {
            
            lock (Config)
            {
                if (_sr != null)
            {
                    try
                    {
                                _sr.Close();
                    }
                    catch{}
            }

                if (_tcpClient != null)
                {
                    if (_tcpClient.Connected)
                    {
                        _tcpClient.Close();
                    }

                    _tcpClient = null;
                }
            }
        }

        /// <summary>
        /// Executa uma acao em um determinado device
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="action"></param>
        /// <param name="prms"></param>
        /// <returns></returns>
        internal IDictionary<string, string> execute(string deviceId, string action, IDictionary<string, string> prms)
        {
            object[] parameters = new object[0];

            if (prms.Count > 0)
            {
                parameters = new object[] { prms };
            }

            // An unknown deviceId throws KeyNotFoundException from the dictionary.
            IHRFDevice device = Devices[deviceId];

            MethodInfo method = device.GetType().GetMethod(action);

            if (!IsCommand(method))
            {
                throw new Exception("Ação não disponível para o dispositivo (" + deviceId + "): " + action);
            }

            // Faz o Invoke pelo Action
            return (IDictionary<string, string>)method.Invoke(device, parameters);
        }

        private static bool IsCommand(MethodInfo method)
        {
            if (method == null)
            {
                return false;
            }

            foreach (object attribute in method.GetCustomAttributes(true))
            {
                string name = attribute.GetType().Name;

                // Attribute types are matched by name, with or without the Attribute suffix.
                if (name == "EVDERIXCommandAttribute" || name == "EVDERIXCommand")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Desliga a thread de desconexão.
        /// </summary>
        public void DisposeThread()
        {
            try
            {
                // Para a Thread antiga
                if (_threadClose != null)
                {
                    if (_threadClose.IsAlive)
                    {
                        _threadClose.Interrupt();
                    }
                }
            }
            finally
            {
                _threadClose = null;
            }
        }

        /// <summary>
        /// Inicia a thread de desconexão
        /// </summary>
        public void StartThread()
        {
            //Para a Thread antiga
            DisposeThread();

            _threadClose = new Thread(ThreadedCloseWork);
            _threadClose.IsBackground = true;

            _threadClose.Priority = ThreadPriority.BelowNormal;

            _threadClose.Start();
        }

        /// <summary>
        /// Closes the connection 30 s after it opened; the next command reconnects.
        /// </summary>
        private void ThreadedCloseWork()
        {
            try
            {
                while (Status)
                {
                    Thread.Sleep(30000);

                    BusDisconnect();
                }
            }
            catch (ThreadInterruptedException exInte)
            {
                Logger.Log("Lorrara.EVDERIX.Clp.Capital.ModbusIPCapital", "ThreadedCloseWork", exInte, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Two hex digits per byte, with spaces ignored; for example "0D0A" gives {13, 10}. An odd
        /// trailing digit is dropped.
        /// </summary>
        public static byte[] FromHex(string hex)
        {
            // Remove todos os espaços
            hex = hex.Replace(" ", "");
            byte[] raw = new byte[hex.Length / 2];

            for (int i = 0; i < raw.Length; i++)
            {
                raw[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return raw;
        }
    }
}
