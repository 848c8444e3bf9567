using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;

namespace Lorrara.EVDERIX.Clp.Dorlevo.Comm5
{
    public class ModbusIPComm5 : IHRFDevice
    {
        private const string SETA_SAIDA = "SET {0}";

        private const string RESETA_SAIDA = "RESET {0}";

        private const string LEITURA_ENTRADAS = "QUERY";

        /// <summary>
        /// Reply prefixes that must appear in a read response; the rest of the line is the hex bit
        /// mask.
        /// </summary>
        private const string RETORNO_ENTRADAS = "210 ";

        private const string LEITURA_SAIDAS = "OUTPUTS";

        private const string RETORNO_SAIDAS = "211 ";

        private const int TIMEOUT_CONEXAO = 3000;
        TcpClient _tcpClient = null;
        StreamReader _sr = null;
        Stream _s = null;
        public Config Config = new Config();

        public bool Status
        {
            get
            {
                // True only while a client exists and its socket still reports connected;
                // BusConnect uses it to decide whether to reconnect.
                return _tcpClient != null && _tcpClient.Connected;
            }
        }

        public override void init()
        {
            base.init();

            // Every concrete IComm5 type in this assembly that is also an IHRFDevice becomes a
            // child device, keyed by GetDeviceName, so adding a device class needs no registration
            // code.
            var comm5Types = Assembly.GetAssembly(typeof(ModbusIPComm5)).GetTypes()
                            .Where(x => x.GetInterface(typeof(IComm5).FullName) != null);
            foreach (var type in comm5Types)
            {
                if (type.IsAbstract)
                {
                    continue;
                }

                var iComm = Activator.CreateInstance(type) as IComm5;
                if (iComm is IHRFDevice)
                {
                    iComm.SetModbus(this);
                    IHRFDevice device = (IHRFDevice)iComm;

                    device.DeviceName = iComm.GetDeviceName();
                    this.Devices[iComm.GetDeviceName()] = device;
                }
            }
        }

        public override byte[] getConfig()
        {
            var data = new Dictionary<string, string>();
            data["device_id"] = DeviceName;
            data["ip"] = Config.Ip;
            data["porta"] = System.Convert.ToString(Config.Porta);

            return XMLTools.createSuccessResponse(data, null);
        }

        public override void setConfig(byte[] data)
        {
            // An empty payload leaves the current address and port untouched.
            if (data.Length == 0)
            {
                return;
            }

            Config.Ip = XMLTools.extractStringParam(data, "ip");
            // The port is truncated to ushort; a value above 65535 wraps around.
            Config.Porta = (ushort)XMLTools.extractIntParam(data, "porta");
        }

        public static string ModbusInstanceName = "CLPComm5";

        public virtual void BusConnect()
        {
            if (!Status)
            {
                // Nested calls reuse the open connection, so only the first BusConnect opens a
                // socket.
                _tcpClient = new TcpClient(Config.Ip, Config.Porta);
                _s = _tcpClient.GetStream();
                _sr = new StreamReader(_s);
                _s.WriteTimeout = TIMEOUT_CONEXAO;
                _sr.BaseStream.ReadTimeout = TIMEOUT_CONEXAO;
                // The first line the controller sends on connect is read and discarded so later
                // reads get command replies.
                _sr.ReadLine();
            }
            else
            {
                // On reuse, buffered leftovers are dropped so the next ReadLine reads a fresh
                // reply.
                _sr.DiscardBufferedData();
            }
        }

        public virtual void BusDisconnect()
        {
            // Any BusDisconnect closes the shared connection, even one nested inside an outer call
            // still using it; the outer caller then reconnects on its next BusConnect.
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

        public virtual void SetaSaida(int posicao)
        {
            var message = GetBytes(String.Format(SETA_SAIDA, posicao));
            this._s.Write(message, 0, message.Length);
            // Each write is followed by one reply line, read and ignored, to keep request and
            // reply in step.
            this._sr.ReadLine();
        }

        public virtual void ResetaSaida(int posicao)
        {
            var message = GetBytes(String.Format(RESETA_SAIDA, posicao));
            this._s.Write(message, 0, message.Length);
            this._sr.ReadLine();
        }

        public virtual bool LeituraEntrada(int posicao)
        {
            return Leitura(true, posicao);
        }

        public bool LeituraSaida(int posicao)
        {
            return Leitura(false, posicao);
        }

        private bool Leitura(bool entrada, int posicao)
        {
            var leitura = entrada ? LEITURA_ENTRADAS : LEITURA_SAIDAS;
            var retorno = entrada ? RETORNO_ENTRADAS : RETORNO_SAIDAS;

            var message = GetBytes(leitura);
            this._s.Write(message, 0, message.Length);
            var line = _sr.ReadLine();
            if (!line.Contains(retorno))
            {
                throw new Exception("Leitura não foi bem-sucedida. Retorno: " + line);
            }

            // Example: a reply of "210 0A" leaves "0A", parsed as hex 10, whose bits
            // Converters.LePosicao tests for the position.
            line = line.Replace(retorno, "");
            return Converters.LePosicao(int.Parse(line, System.Globalization.NumberStyles.HexNumber), posicao);
        }

        internal byte[] GetBytes(string msg)
        {
            var bytes = System.Text.Encoding.ASCII.GetBytes(msg);
            // Sized from the string length plus two for the CR LF terminator; this matches the
            // ASCII byte count only for ASCII text.
            var cmdMessage = new byte[msg.Length + 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                cmdMessage[i] = bytes[i];
            }

            cmdMessage[cmdMessage.Length - 2] = 13;
            cmdMessage[cmdMessage.Length - 1] = 10;
            return cmdMessage;
        }

        internal IDictionary<string, string> execute(string deviceId, string action, IDictionary<string, string> prms)
        {
            var param = new object[0];
            // Methods are called with no arguments unless parameters were supplied, in which case
            // the whole map is the single argument.
            if (prms.Count > 0)
            {
                param = new object[] { prms };
            }

            // An unknown device id throws from the dictionary lookup before any method is looked
            // up.
            var dev = Devices[deviceId];
            var method = dev.GetType().GetMethod(action);
            if (method == null || !IsComando(method))
            {
                throw new Exception("Comando não encontrado para o dispositivo " + deviceId + ": " + action);
            }

            // One command at a time: all devices of this controller share its link.
            lock (this)
            {
                return (IDictionary<string, string>)method.Invoke(dev, param);
            }
        }

        private static bool IsComando(MethodInfo method)
        {
            // Matched by type name so either spelling of the attribute name is accepted.
            return method.GetCustomAttributes(true)
                .Select(a => a.GetType().Name)
                .Any(n => n == "EVDERIXCommand" || n == "EVDERIXCommandAttribute");
        }
    }

    public class Config
    {
        public String Ip
        {
            get { return ip; }
            set { ip = value; }
        }

        /// <summary>
        /// Defaults used until setConfig supplies an address: localhost on port 5000.
        /// </summary>
        private String ip = "localhost";

        public ushort Porta
        {
            get { return porta; }
            set { porta = value; }
        }

        private ushort porta = 5000;
    }
}
