using System.IO;
using System.Net.Sockets;
using Lorrara.EVDERIX.Lib;
using static Lorrara.EVDERIX.Lib.Converters;
using System;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;

namespace Lorrara.EVDERIX.Clp.Comm5
{
    /// <summary>
    /// Text-line TCP link to the I/O controller. Each command is one ASCII line ending in CRLF and
    /// is answered with one line. It also registers every concrete IComm5 device.
    /// </summary>
    public class ModbusIPComm5 : IHRFDevice
    {

        /// <summary>
        /// Config id used by StartupClient for the default instance.
        /// </summary>
        public static string ModbusInstanceName = "CLPComm5";

        // SETA SAIDA
        private const string SETA_SAIDA = "SET {0}";

        // RESET SAIDA
        private const string RESETA_SAIDA = "RESET {0}";

        // LEITURA INPUT
        private const string LEITURA_ENTRADAS = "QUERY";
        /// <summary>
        /// Prefix of a good QUERY reply; the rest of the line is the input bits in hex.
        /// </summary>
        private const string RETORNO_ENTRADAS = "210 ";

        // LEITURA OUTPUT
        private const string LEITURA_SAIDAS = "OUTPUTS";
        /// <summary>
        /// Prefix of a good OUTPUTS reply; the rest of the line is the output bits in hex.
        /// </summary>
        private const string RETORNO_SAIDAS = "211 ";

        // TEMPO MAXIMO PARA CONEXAO/COMANDOS NA INTERFACE EM MILISEGUNDOS
        private const int TIMEOUT_CONEXAO = 3000;

        private TcpClient _tcpClient;
        private StreamReader _sr;
        private Stream _s;

        public Config Config = new Config();

        /// <summary>
        /// True only while a client exists and the socket reports itself connected.
        /// </summary>
        public bool Status { get => _tcpClient != null && _tcpClient.Connected; }

        public override void init()
        {
            base.init();
            // Finds every type in this assembly implementing IComm5. New device classes are picked
            // up with no registration code.
            var classes = Assembly.GetAssembly(typeof(ModbusIPComm5)).GetTypes().Where(x => x.GetInterface(typeof(IComm5).FullName) != null);

            foreach (var type in classes)
            {
                if (!type.IsAbstract)
                {
                    // Needs a public parameterless constructor; the instance must also be an
                    // IHRFDevice or it is skipped.
                    var instance = Activator.CreateInstance(type) as IComm5;

                    if (instance is IHRFDevice evderixDevice)
                    {
                        instance.SetModbus(this);
                        evderixDevice.DeviceName = instance.GetDeviceName();
                        // Keyed by GetDeviceName, so two classes returning the same name leave
                        // only the last one found.
                        this.Devices[instance.GetDeviceName()] = evderixDevice;
                    }
                }
            }
        }

        public override byte[] getConfig()
        {
            var parms = new Dictionary<string, string>();
            parms["device_id"] = DeviceName;
            parms["ip"] = Config.Ip;
            parms["porta"] = Convert.ToString(Config.Porta);
            parms["saidaCancela1"] = Config.SaidaCancela1;
            parms["saidaCancela2"] = Config.SaidaCancela2;
            parms["sensorAbertaCancela1"] = Config.SensorAbertaCancela1;
            parms["sensorAbertaCancela2"] = Config.SensorAbertaCancela2;
            parms["sensorFechadaCancela1"] = Config.SensorFechadaCancela1;
            parms["sensorFechadaCancela2"] = Config.SensorFechadaCancela2;
            parms["sensorEsmagCancela1"] = Config.SensorEsmagCancela1;
            parms["sensorEsmagCancela2"] = Config.SensorEsmagCancela2;
            parms["sensor1"] = Config.Sensor1;
            parms["sensor2"] = Config.Sensor2;
            parms["VerdeSemaforo1"] = Config.VerdeSemaforo1;
            parms["VerdeSemaforo2"] = Config.VerdeSemaforo2;
            parms["VermSemaforo1"] = Config.VermSemaforo1;
            parms["VermSemaforo2"] = Config.VermSemaforo2;
            return XMLTools.createSuccessResponse(parms);
        }

        public override void setConfig(byte[] data)
        {
            // An empty request leaves the current settings unchanged.
            if (data.Length == 0)
            {
                return;
            }

            Config.Ip = XMLTools.extractStringParam(data, "ip");
            // The cast keeps only the low 16 bits, e.g. 70000 becomes 4464.
            Config.Porta = (ushort)XMLTools.extractIntParam(data, "porta");
            Config.SaidaCancela1 = XMLTools.extractStringParam(data, "saidaCancela1");
            Config.SaidaCancela2 = XMLTools.extractStringParam(data, "saidaCancela2");
            Config.SensorAbertaCancela1 = XMLTools.extractStringParam(data, "sensorAbertaCancela1");
            Config.SensorAbertaCancela2 = XMLTools.extractStringParam(data, "sensorAbertaCancela2");
            Config.SensorFechadaCancela1 = XMLTools.extractStringParam(data, "sensorFechadaCancela1");
            Config.SensorFechadaCancela2 = XMLTools.extractStringParam(data, "sensorFechadaCancela2");
            Config.SensorEsmagCancela1 = XMLTools.extractStringParam(data, "sensorEsmagCancela1");
            Config.SensorEsmagCancela2 = XMLTools.extractStringParam(data, "sensorEsmagCancela2");
            Config.Sensor1 = XMLTools.extractStringParam(data, "sensor1");
            Config.Sensor2 = XMLTools.extractStringParam(data, "sensor2");
            Config.VerdeSemaforo1 = XMLTools.extractStringParam(data, "VerdeSemaforo1");
            Config.VerdeSemaforo2 = XMLTools.extractStringParam(data, "VerdeSemaforo2");
            Config.VermSemaforo1 = XMLTools.extractStringParam(data, "VermSemaforo1");
            Config.VermSemaforo2 = XMLTools.extractStringParam(data, "VermSemaforo2");
        }

        /// <summary>
        /// Waits up to 50 × 100 ms = 5 s while the link is open, which execute's lock leaves only
        /// to a nested call of the same command; the open link is then reused.
        /// </summary>
        public virtual void BusConnect()
        {
            for (int i = 0; i < 50; i++)
            {
                if (Status)
                {
                    Thread.Sleep(100);
                }
            }

            if (!Status)
            {
                // The constructor connects at once and throws if the controller cannot be reached.
                _tcpClient = new TcpClient(Config.Ip, Config.Porta);
                _s = _tcpClient.GetStream();
                _sr = new StreamReader(_s);
                _s.WriteTimeout = TIMEOUT_CONEXAO;
                _sr.BaseStream.ReadTimeout = TIMEOUT_CONEXAO;
                // Discards the greeting line the controller sends on connect, so the first reply
                // read belongs to the first command.
                _sr.ReadLine();
            }
            else
            {
                // Drops leftover buffered text so the next ReadLine sees only the reply to the
                // next command.
                _sr.DiscardBufferedData();
            }
        }

        /// <summary>
        /// Closes the reader and socket and clears the client, so the next BusConnect reconnects.
        /// It may be called repeatedly without harm.
        /// </summary>
        public virtual void BusDisconnect()
        {
            lock (this)
            {
                if (_sr != null)
                {
                    try
                    {
                        _sr.Close();
                    }
                    catch { }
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

        // Seta uma saida na CLP
        public virtual void SetaSaida(int posicao)
        {
            var cmdBytes = GetBytes(string.Format(SETA_SAIDA,posicao));
            _s.Write(cmdBytes, 0, cmdBytes.Length);
            // The reply line is read and discarded; a failed SET is not detected.
            _sr.ReadLine();
        }

        // Reseta uma saida na CLP
        public virtual void ResetaSaida(int posicao)
        {
            var cmdBytes = GetBytes(string.Format(RESETA_SAIDA,posicao));
            _s.Write(cmdBytes, 0, cmdBytes.Length);
            // The reply line is read and discarded; a failed RESET is not detected.
            _sr.ReadLine();
        }

        //Verifica a posicao da cancela
        public virtual bool LeituraEntrada(int posicao)
        {
            return Leitura(true, posicao);
        }
        
        //Verifica a posicao da saida da cancela
        public bool LeituraSaida(int posicao)
        {
            return Leitura(false, posicao);
        }

        //Verifica a posicao da cancela
        private bool Leitura(bool entrada, int posicao)
        {
            //Comando a ser passado para CLP
            var comando = entrada ? LEITURA_ENTRADAS : LEITURA_SAIDAS;
            //Retorno esperado da CLP
            var retorno = entrada ? RETORNO_ENTRADAS : RETORNO_SAIDAS;


            var cmdBytes = GetBytes(comando);
            _s.Write(cmdBytes, 0, cmdBytes.Length);
            // Null when the peer closes the connection; Contains then throws.
            var result = _sr.ReadLine();

            if (!result.Contains(retorno))
            {
                throw new Exception("Leitura não foi bem-sucedida. Retorno: " + result);
            }
            result = result.Replace(retorno, "");


            // Example: reply "210 8001" gives 0x8001 = 32769, with bits 0 and 15 set.
            return LePosicao(int.Parse(result, NumberStyles.HexNumber), posicao);
        }

        /// <summary>
        /// Appends CR LF after the ASCII bytes. Example: "QUERY" becomes 7 bytes.
        /// </summary>
        internal byte[] GetBytes(string msg)
        {
            var bmsg = Encoding.ASCII.GetBytes(msg);
            // Sized by character count, which equals the byte count only for single-byte
            // characters.
            var bb = new byte[msg.Length + 2];

            for (int i = 0; i < bmsg.Length; i++)
            {
                bb[i] = bmsg[i];
            }
            bb[bb.Length - 2] = (byte)0x0D;
            bb[bb.Length - 1] = (byte)0x0A;
            return bb;
        }

        /// <summary>
        /// Looks the device up by name and invokes a public method by name. It throws when the name
        /// is unknown or the method lacks EVDERIXCommand.
        /// </summary>
        internal IDictionary<string, string> execute(string deviceId, string action, IDictionary<string, string> prms)
        {
            object[] methodParams = new object[] { };
            if (prms.Count > 0)
            {
                methodParams = new object[] { prms };
            }
            // The dictionary indexer throws for an unknown deviceId.
            var instance = this.Devices[deviceId];
            var type = instance.GetType();
            var method = type.GetMethod(action);
            if (method == null || !IsCommand(method))
            {
                throw new Exception("Comando não encontrado: " + action);
            }
            // One command at a time: all devices of this controller share its link.
            lock (this)
            {
                var result = method.Invoke(instance, methodParams);
                return (IDictionary<string, string>)result;
            }
        }

        /// <summary>
        /// Compares attribute type names, so any attribute class with either name counts.
        /// </summary>
        private static bool IsCommand(MethodInfo method)
        {
            return method.GetCustomAttributes(true).Any(a =>
            {
                var name = a.GetType().Name;
                return name == "EVDERIXCommand" || name == "EVDERIXCommandAttribute";
            });
        }
    }

    /// <summary>
    /// PLC connection settings. Position fields are strings holding a decimal number; empty means
    /// "use the device's fixed position".
    /// </summary>
    public class Config
    {
        public string Ip { get; set; } = "localhost";
        public ushort Porta { get; set; } = 5000;
        public string SaidaCancela1 { get; set; } = "";
        public string SaidaCancela2 { get; set; } = "";
        public string SensorAbertaCancela1 { get; set; } = "";
        public string SensorAbertaCancela2 { get; set; } = "";
        public string SensorFechadaCancela1 { get; set; } = "";
        public string SensorFechadaCancela2 { get; set; } = "";
        public string SensorEsmagCancela1 { get; set; } = "";
        public string SensorEsmagCancela2 { get; set; } = "";
        public string Sensor1 { get; set; } = "";
        public string Sensor2 { get; set; } = "";
        public string VerdeSemaforo1 { get; set; } = "";
        public string VerdeSemaforo2 { get; set; } = "";
        public string VermSemaforo1 { get; set; } = "";
        public string VermSemaforo2 { get; set; } = "";
    }
}
