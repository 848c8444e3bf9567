/*
 * Drives a Saturno controller over TCP and hosts the child devices that use it. init creates one
 * instance of each concrete ISaturno type in the assembly, gives it this driver and registers it
 * by name in Devices, and Execute then routes a named command to one of them by reflection. A
 * child's command opens the connection with BusConnect and sends one three-byte frame through
 * AbrirCancela, FecharCancela or a status query. It then reads text lines back and closes with
 * BusDisconnect. All children share the one TcpClient, stream and reader held here, so the socket
 * is live only between those two calls.
 */
using Lorrara.EVDERIX.Clp.Saturno.Interfaces;
using Lorrara.EVDERIX.Lib;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Diagnostics;

namespace Lorrara.EVDERIX.Clp.Saturno
{
    public class ModbusIPSaturno : IHRFDevice
    {
        public const string MODBUS_INSTANCE_NAME = "CLPSaturno";
        /// <summary>
        /// Connection target read by BusConnect; the defaults come from Config, and setConfig
        /// overwrites both fields.
        /// </summary>
        public Config _config = new Config();

        /// <summary>
        /// Used as the stream write timeout in milliseconds; the connect wait itself uses a
        /// separate 15-second limit.
        /// </summary>
        private const int TIMEOUT_CONEXAO = 3000;  
        /// <summary>
        /// Read timeout in milliseconds for each ReadLine, so a silent controller makes the read
        /// fail instead of blocking forever.
        /// </summary>
        private const int TIMEOUT_READ = 5000;

        /// <summary>
        /// Each request frame is STX, one command byte, ETX (see GetBytes); ETX also ends each
        /// field parsed from the status reply.
        /// </summary>
        private const Byte STX = 0x02;
        private const Byte ETX = 0x03;
        private const Byte ABRIR_CANCELA = 0x70;
        private const Byte FECHAR_CANCELA = 0x6F;
        private const Byte STATUS = 0x73;

        /// <summary>
        /// Connection state shared by all child devices: BusConnect creates it and BusDisconnect
        /// closes it.
        /// </summary>
        private TcpClient _tcpClient;
        private Stream _s;
        private StreamReader _sr;

        public override void init()
        {
            base.init();

            // Matching GetInterface by full name picks every type that implements ISaturno,
            // including the abstract bases, which the loop skips.
            var types = Assembly.GetAssembly(typeof(ModbusIPSaturno)).GetTypes()
                .Where(x => x.GetInterface(typeof(ISaturno).FullName) != null);

            foreach (var type in types)
            {
                if (type.IsAbstract)
                    continue;

                // Activator needs a public parameterless constructor, and a type without one makes
                // init throw.
                var dispositivoSaturno = Activator.CreateInstance(type) as ISaturno;

                // Only types that are also IHRFDevice get wired and registered; any other type is
                // created and dropped.
                if (dispositivoSaturno is IHRFDevice)
                {
                    dispositivoSaturno.SetModbus(this);

                    var device = dispositivoSaturno as IHRFDevice;
                    device.DeviceName = dispositivoSaturno.GetDeviceName();

                    // Keys are the GetDeviceName values, e.g. "Cancela1" and "Sensor01", which
                    // callers must pass as device_id to Execute.
                    this.Devices[dispositivoSaturno.GetDeviceName()] = device;
                }
            }
        }

        public override byte[] getConfig()
        {
            return XMLTools.createSuccessResponse(new Dictionary<string, string>() {
				{"device_id", DeviceName},
				{ "ip", _config.Ip } ,
				{ "porta", Convert.ToString(_config.Porta)}
			});
        }

        public override void setConfig(byte[] data)
        {
            // Empty data keeps the current IP and port.
            if (data.Length == 0)
            {
                return;
            }

            this._config.Ip = XMLTools.extractStringParam(data, "ip");
            // The int is cast to ushort, so in the default unchecked context 70000 becomes 4464.
            this._config.Porta = (ushort)XMLTools.extractIntParam(data, "porta");
        }

        //A funcao manda o comando a ser executado para o protocolo do CLP(XML), na qual recebe o id do device
        //action qual funcao vai ser usada e prms com os parametros das funcoes do devic, os returnos das funcoes estao contidas aqui
        public IDictionary<string, string> Execute(string deviceId, string action, IDictionary<string, string> prms)
        {
            //Pega os parametros
            object[] parms = new object[] { };
            // A non-empty map is passed as the single argument, so the target method must then
            // take an IDictionary; an empty map leaves the argument array empty.
            if (prms.Count > 0)
            {
                parms = new object[] { prms };
            }

            //Pega o device
            IHRFDevice device = this.Devices[deviceId];
            //Invoca a funcao pelo nome com os parametros e retorna os mesmos
            // Metodos informativos não possuem parãmetros
            MethodInfo method = device.GetType().GetMethod(action);
            // Only methods marked EVDERIXCommand can be invoked by name, so a public method without it
            // is rejected.
            if (method == null || !Attribute.IsDefined(method, typeof(EVDERIXCommandAttribute)))
            {
                throw new MissingMethodException(device.GetType().Name, action);
            }
            // Invoke wraps any exception thrown by the command in TargetInvocationException, and
            // the cast needs the command to return IDictionary<string, string>. Example: device
            // "Cancela1" with action "abrirCancela" runs SaturnoCancela.Abrir.
            return (IDictionary<string, string>)method.Invoke(device, parms);
        }

        /// <summary>
        /// Opens a new TcpClient only when none is connected. If one already is, it only discards
        /// text buffered in the reader, so leftover bytes from an earlier reply aren't read as the
        /// next response.
        /// </summary>
        public void BusConnect()
        {
            if (!this.Status)
            {
                _tcpClient = new TcpClient();

                var result = _tcpClient.BeginConnect(_config.Ip, _config.Porta, null, null);
                // Waits up to 15 seconds for the connect; on timeout it throws and leaves the
                // stream and reader fields unset.
                var success = result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(15));
                if (!success)
                {
                    throw new Exception(string.Format("Falha ao conectar {0}:{1}", _config.Ip, _config.Porta));
                }

                _s = _tcpClient.GetStream();
                _sr = new StreamReader(_s);

                // Timeouts can only be set once the stream exists: 3000 ms per write, 5000 ms per
                // read.
                _s.WriteTimeout = TIMEOUT_CONEXAO;
                _sr.BaseStream.ReadTimeout = TIMEOUT_READ;
                return;
            }
            _sr.DiscardBufferedData();
        }

        /// <summary>
        /// Closing the reader also closes the underlying stream, and errors from that close are
        /// swallowed. Setting _tcpClient to null makes Status false, so the next BusConnect builds
        /// a new client.
        /// </summary>
        public void BusDisconnect()
        {
            // Runs under a lock on the driver instance.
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

        /// <summary>
        /// True only while a client exists and reports Connected; BusConnect uses it to decide
        /// whether to open a new connection.
        /// </summary>
        public bool Status
        {
            get
            {
                return _tcpClient != null && _tcpClient.Connected;
            }
        }

        /// <summary>
        /// Precondition: BusConnect has run, since this uses _s and _sr directly. It sends the open
        /// frame, reads one line and returns only if the line contains "open_barrier:OK". Otherwise
        /// it logs and throws with bytes 0x01 to 0x03 stripped from the text.
        /// </summary>
        public void AbrirCancela()
        {
            //Funcao que informa para o CLP o comando para abrir o portao
            var bytes = GetBytes(ABRIR_CANCELA);
            _s.Write(bytes, 0, bytes.Length);

            // Blocks until a newline arrives or the 5000 ms read timeout expires.
            var retorno = _sr.ReadLine();
            Logger.Log($"Response AbrirCancela: {retorno}", EventLogEntryType.Information);

            if (retorno.Contains("open_barrier:OK"))
            {
                return;
            }

            Logger.Log($"Comando de abertura de cancela não foi bem sucedida: {retorno.Replace("\x01", string.Empty).Replace("\x02", string.Empty).Replace("\x03", string.Empty)}",
                EventLogEntryType.Information);
            throw new Exception($"Comando de abertura de cancela não foi bem sucedida: {retorno.Replace("\x01", string.Empty).Replace("\x02", string.Empty).Replace("\x03", string.Empty)}");
        }

        /// <summary>
        /// Same exchange as AbrirCancela, but either "close_barrier:OK" or
        /// "close_barrier_started:OK" counts as success.
        /// </summary>
        public void FecharCancela()
        {
            //Funcao que informa para o CLP o comando para fechar o portao
            var bytes = GetBytes(FECHAR_CANCELA);
            _s.Write(bytes, 0, bytes.Length);

            var retorno = _sr.ReadLine();
            Logger.Log($"Response FecharCancela: {retorno}", EventLogEntryType.Information);
            if (retorno.Contains("close_barrier:OK") || retorno.Contains("close_barrier_started:OK"))
            {
                return;
            }

            Logger.Log($"Comando de fechamento de cancela não foi bem sucedida: {retorno.Replace("\x01", string.Empty).Replace("\x02", string.Empty).Replace("\x03", string.Empty)}",
                EventLogEntryType.Information);
            throw new Exception($"Comando de fechamento de cancela não foi bem sucedida: {retorno.Replace("\x01", string.Empty).Replace("\x02", string.Empty).Replace("\x03", string.Empty)}");
        }

        /// <summary>
        /// Sends the status frame and reads exactly seven lines into one string. If the controller
        /// sends fewer, the last reads wait until the read timeout.
        /// </summary>
        public StatusCancela StatusCancelaSaturno()
        {
            //Funcao que solicita ao CLP o status do portao
            var bytes = GetBytes(STATUS);
            _s.Write(bytes, 0, bytes.Length);

            var retorno = string.Empty;
            for(var i = 0; i < 7; i++)
            {
                retorno += _sr.ReadLine() + Environment.NewLine;
            }

            Logger.Log($"Response StatusCancelaSaturno: {retorno}", EventLogEntryType.Information);

            // The position is compared only when the reply holds LSP: and HSP: fields; any other
            // reply is Indefinido.
            if (retorno.Contains("SP:") && retorno.Contains("LSP:") && retorno.Contains("HSP:"))
            {
                // The lookbehind finds a plain SP: not preceded by L or H, so the current position
                // isn't read from inside LSP: or HSP:. Each value runs from its label to the next
                // ETX byte. A label with no ETX after it makes Substring throw, and a non-numeric
                // value makes Convert.ToInt32 throw.
                var solicitacaoPosicao = retorno.Substring(System.Text.RegularExpressions.Regex.Match(retorno, "(?<![LH])SP:").Index);
                var spAtual = Convert.ToInt32(solicitacaoPosicao.Substring(solicitacaoPosicao.IndexOf("SP:"), solicitacaoPosicao.IndexOf("\x03")).Replace("SP:", string.Empty));
                
                var solicitacaoPosicaoLsp = retorno.Substring(retorno.IndexOf("LSP:"));
                var lsp = Convert.ToInt32(solicitacaoPosicaoLsp.Substring(solicitacaoPosicaoLsp.IndexOf("LSP:"), solicitacaoPosicaoLsp.IndexOf("\x03")).Replace("LSP:", string.Empty));

                var solicitacaoPosicaoHsp = retorno.Substring(retorno.IndexOf("HSP:"));
                var hsp = Convert.ToInt32(solicitacaoPosicaoHsp.Substring(solicitacaoPosicaoHsp.IndexOf("HSP:"), solicitacaoPosicaoHsp.IndexOf("\x03")).Replace("HSP:", string.Empty));

                // Worked example: with LSP:0 and HSP:90, SP:90 gives Aberto, SP:0 gives Fechado,
                // and SP:45 falls through to Indefinido. If LSP equals HSP, Fechado wins because
                // it is checked first.
                if (spAtual == lsp)
                {
                    return StatusCancela.Fechado;
                }
                else if (spAtual == hsp)
                {
                    return StatusCancela.Aberto;
                }
            }

            return StatusCancela.Indefinido;
        }

        /// <summary>
        /// Uses the same status frame and seven-line read as StatusCancelaSaturno, but looks only
        /// at the one character after PSEN:.
        /// </summary>
        public StatusSensor StatusSensorSaturno()
        {
            var bytes = GetBytes(STATUS);
            _s.Write(bytes, 0, bytes.Length);

            var retorno = string.Empty;
            for (var i = 0; i < 7; i++)
            {
                retorno += _sr.ReadLine() + Environment.NewLine;
            }

            Logger.Log($"Response StatusSensorSaturno: {retorno}", EventLogEntryType.Information);

            if (retorno.Contains("PSEN:"))
            {
                // PSEN:1 gives SensorDesbloqueado, and any other character, e.g. PSEN:0, gives
                // SensorBloqueado; a reply without PSEN: gives Indefindo.
                var substr = retorno.Substring(retorno.IndexOf("PSEN:") + 5, 1);
                if (substr == "1")
                {
                    return StatusSensor.SensorDesbloqueado;
                }
                else
                {
                    return StatusSensor.SensorBloqueado;
                }
            }

            return StatusSensor.Indefindo;
        }

        /// <summary>
        /// Builds the three-byte request frame, e.g. STATUS gives { 0x02, 0x73, 0x03 }.
        /// </summary>
        private Byte[] GetBytes(Byte command)
        {
            return new Byte[] { STX, command, ETX };
        }
    }
}
