/*
 * Talks to an NSE IPnet output module over a TCP socket using fixed-length text frames, and acts
 * as the bus device that holds the traffic-light devices found in this assembly. init discovers
 * and registers those devices, setConfig and getConfig hold the connection settings, and execute
 * dispatches commands to a registered device by reflection. Device commands call BusConnect, then
 * LeituraSaidas or SetaSaida, then BusDisconnect; all of them share one TcpClient, stream and
 * reader, so each reply must be read before the next command is sent.
 */
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Lorrara.EVDERIX.Clp.NSEIPnet
{
    public class ModbusNseIpnet : IHRFDevice
    {
        public static readonly string InstanceName = "CLPNSEIPnet";

        private const int TIMEOUT_CONEXAO = 3000;
        /// <summary>
        /// A valid reply is exactly 25 characters: "&lt;MTIPNET0" (9), model 22 or 44 (2), "e" (1),
        /// any 12 characters and "&gt;" (1), so a match can only cover the whole 25-character
        /// buffer from index 0.
        /// </summary>
        private const string RETORNO_LEITURA_FORMATO = "<MTIPNET0(22|44)e.{12}>"; 
        private TcpClient _tcpClient;
        private StreamReader _sr;
        private Stream _s;

        public bool Status => _tcpClient != null && _tcpClient.Connected;

        /// <summary>
        /// Formata <MTIPNET0XXYYZZ00000AAAAA> feito no padrão do dispositivo:
        /// XX - Modelo: 22 ou 44
        /// YY - Operacao: 10 - Leitura
        ///                11 - Ligar saída no modem
        ///                12 - Desligar saída no modem
        /// ZZ - ID do pino
        /// AA - ID Produto informado no manual  
        /// </summary>
        private const string ENVIO_FORMATO = "<MTIPNET0{0}{1}{2}00000{3}>";

        /// <summary>
        /// Objeto de configuração do Bus do dispositivo
        /// </summary>
        public readonly Config Config = new Config();

        /// <summary>
        /// Inicializa a classe lendo os dispositivos implementados no assembly desta classe
        /// </summary>
        public override void init()
        {
            base.init();

            // Any type in this assembly that implements INseIpnet is a candidate; abstract bases
            // are skipped, and Activator needs a parameterless constructor on each concrete type.
            var list = Assembly.GetAssembly(typeof (ModbusNseIpnet)).GetTypes().Where(x => x.GetInterface(typeof (INseIpnet).FullName) != null);
            foreach (var type in list)
            {
                if (!type.IsAbstract)
                {
                    var dispositivo = Activator.CreateInstance(type) as INseIpnet;
                    if (dispositivo is IHRFDevice)
                    {
                        dispositivo.SetModbus(this);
                        var device = ((IHRFDevice) dispositivo);
                        device.DeviceName = dispositivo.GetDeviceName();
                        // A repeated device name replaces the earlier entry, and execute later
                        // looks devices up by this same key.
                        Devices[dispositivo.GetDeviceName()] = device;
                    }
                }
            }
        }

        public override void setConfig(byte[] data)
        {
            if (data.Length == 0)
                return;

            // ip and porta are overwritten on every non-empty call, while modelo and id_produto
            // keep their previous values unless a positive model or a non-empty id is supplied.
            this.Config.Ip = XMLTools.extractStringParam(data, "ip");
            this.Config.Porta = (ushort) XMLTools.extractIntParam(data, "porta");
            var modelo = (ushort) XMLTools.extractIntParam(data, "modelo");
            if (modelo > 0)
                this.Config.Modelo = modelo;
            var idProduto = XMLTools.extractStringParam(data, "id_produto");
            if (!string.IsNullOrEmpty(idProduto))
                this.Config.IdProduto = idProduto;
        }

        public override byte[] getConfig()
        {
            var config = new Dictionary<string, string>();
            config["device_id"] = this.DeviceName;
            config["ip"] = this.Config.Ip;
            config["porta"] = Convert.ToString(this.Config.Porta);
            config["modelo"] = Convert.ToString(this.Config.Modelo);
            config["id_produto"] = this.Config.IdProduto;
            return XMLTools.createSuccessResponse(config);
        }

        /// <summary>
        /// Only methods marked EVDERIXCommand can be called. Any other name throws
        /// MissingMethodException.
        /// </summary>
        internal IDictionary<string, string> execute(string deviceId, string action, IDictionary<string, string> prms)
        {
            // With no parameters the method is invoked with an empty argument list; otherwise the
            // whole dictionary is its single argument, so such a command must declare exactly one
            // dictionary parameter.
            object[] pr = new object[] { };
            if (prms.Count > 0)
                pr = new object[] { prms };
            IHRFDevice device = this.Devices[deviceId];
            var method = device.GetType().GetMethod(action);
            if (method == null || !Attribute.IsDefined(method, typeof(EVDERIXCommandAttribute)))
                throw new MissingMethodException(device.GetType().FullName, action);
            // An exception thrown inside the command reaches the caller wrapped in
            // TargetInvocationException.
            return (IDictionary<string, string>)method.Invoke(device, pr);
        }


        public virtual void BusConnect()
        {
            // When the socket is still connected the session is reused and only the reader's
            // buffered characters are dropped, so leftover reply text is not read as the next
            // answer.
            if (!Status)
            {
                BusDisconnect();
                _tcpClient = new TcpClient(Config.Ip, Config.Porta);
                _s = _tcpClient.GetStream();
                // ISO-8859-1 maps each received byte to one character, so 25 characters read equal
                // 25 bytes on the wire.
                _sr = new StreamReader(_s, Encoding.GetEncoding("ISO-8859-1"));

                _s.WriteTimeout = ModbusNseIpnet.TIMEOUT_CONEXAO;
                // Reads and writes that stall for more than 3000 ms fail with an IOException
                // instead of blocking.
                _sr.BaseStream.ReadTimeout = ModbusNseIpnet.TIMEOUT_CONEXAO;
                System.Threading.Thread.Sleep(100);
            }
            else
                this._sr.DiscardBufferedData();
        }

        public virtual void BusDisconnect()
        {
            lock (this)
            {
                if (_sr != null)
                    try
                    {
                        _sr.Close();
                    }
                    catch { }

                if (_tcpClient == null)
                    return;
                if (_tcpClient.Connected)
                    _tcpClient.Close();
                _tcpClient = null;
            }
        }


        public int LeituraSaidas(bool enviarComando = true)
        {
            // Pass false when a reply is already expected, as after SetaSaida, to read it without
            // sending another read command.
            if(enviarComando)
            {
                var comando = string.Format(ENVIO_FORMATO, this.Config.Modelo,"10","00",this.Config.IdProduto);
                var data = Encoding.ASCII.GetBytes(comando);
                _s.Write(data, 0, data.Length);
            }

            char[] buffer = new char[25];
            _sr.ReadBlock(buffer, 0, 25);
            var result = new string(buffer);
            if (string.IsNullOrEmpty(result))
                throw new Exception(string.Format("Não foi obtido retorno do endereço {0}:{1}", Config.Ip, Config.Porta));

            var valid = Regex.IsMatch(result, RETORNO_LEITURA_FORMATO, RegexOptions.Singleline);
            if (!valid){
                var message = "Retorno do dispositivo não estava no formato esperado. ";
                Logger.Log(string.Format("{0}Conteúdo: {1}", message,result), System.Diagnostics.EventLogEntryType.Information);
                throw new Exception(message);
            }

            // Returns the character at index 15, the fourth of the 12 free reply characters, as
            // its character code rather than a parsed digit; Converters.LePosicao then tests it
            // per output position.
            return result[15];
        }

        public void SetaSaida(int saida, bool estado)
        {
            // Example: SetaSaida(3, true) with model 44 sends operation 11 and pin "03", giving
            // "<MTIPNET0441103" followed by five zeros, the product id and ">"; false uses
            // operation 12.
            var cmd = string.Format(ENVIO_FORMATO, this.Config.Modelo, estado ? "11" : "12",saida.ToString().PadLeft(2, '0'),this.Config.IdProduto);
            
            var data = Encoding.ASCII.GetBytes(cmd);

            _s.Write(data, 0, data.Length);
            // Reads the device's acknowledgement so it does not remain in the stream, and requires
            // it to have the same 25-character form as a read reply.
            LeituraSaidas(false);
        }
    }

    public class Config
    {
        public string Ip { get; set; } = "localhost";
        public ushort Porta { get; set; } = 502;
        public ushort Modelo { get; set; } = 44;
        public string IdProduto { get; set; } = "08625";
    }
}
