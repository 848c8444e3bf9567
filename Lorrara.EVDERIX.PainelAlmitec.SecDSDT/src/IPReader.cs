namespace Lorrara.EVDERIX.PainelAlmitec.SecDSDT
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using Lorrara.EVDERIX.Lib;

    /// <summary>
    /// Comunicação com o display via UDP
    /// </summary>
    public class IPReader : IHRFDevice
    {
        #region Variaveis
        /// <summary>
        /// Clear/initialise command, sent before every message; the display must answer with
        /// RESPONSE_LIMPA_INICIALIZA.
        /// </summary>
        private readonly byte[] COMMAND_LIMPA_INICIALIZA = new byte[] { (byte)0x55, (byte)0xAA, (byte)0x04, (byte)0x00, (byte)0x01 };
        /// <summary>
        /// Header of the message command; MontaComandoMensagem appends exactly 32 payload bytes
        /// after it, giving 36 bytes.
        /// </summary>
        private readonly byte[] COMMAND_ENVIA_MENSAGEM = new byte[] { (byte)0x55, (byte)0xAA, 0x05, 0x20 };
        /// <summary>
        /// Expected 4-byte reply to the clear command; any other length or content aborts the send.
        /// </summary>
        private readonly byte[] RESPONSE_LIMPA_INICIALIZA = new byte[] { (byte)0x55, (byte)0xAA, (byte)0x04, (byte)0x00 };
        private const int TIMEOUT_CONEXAO_UDP = 3000;
        private const int TIMEOUT_READ_UDP = 8000;

        private Config _config = new Config();
        private UdpClient _udpServer;
        private UdpClient _udpClient;
        private IPEndPoint _ipEndPoint;
        #endregion

        #region Public Methods

        /// <summary>
        /// Inicialização do Display
        /// </summary>
        public override void init()
        {
        }

        /// <summary>
        /// Setando a configuração do display
        /// </summary>
        /// <param Nome="data">XML de configurações do display</param>
        public override void setConfig(byte[] data)
        {
            // An empty payload keeps the current configuration; otherwise both port and IP are
            // replaced, and a missing or non-numeric port makes Convert throw.
            if (data.Length != 0)
            {
                this._config = new Config()
                {
                    Porta = Convert.ToInt32(XMLTools.extractStringParam(data, "porta")),
                    Ip = XMLTools.extractStringParam(data, "ip")
                };
            }
        }

        /// <summary>
        /// Obtendo a configuração do display
        /// </summary>
        /// <returns>configuração do display</returns>
        public override byte[] getConfig()
        {

            return XMLTools.createSuccessResponse(new Dictionary<string, string>() 
            {
                { "device_id", this.DeviceName },
                { "ip", this._config.Ip },
                { "porta", this._config.Porta.ToString() }
            },
            null);
        }

        /// <summary>
        /// Fechar a conexão
        /// </summary>
        public override void done()
        {
            BusUdpServerDisconnect();
            BusUdpDisconnect();
        }

        #endregion

        /// <summary>
        /// Método responsável por abrir a conexão UDP
        /// </summary>
        private void BusUdpConnect()
        {
            // Reuses an already connected client; a new one is created only after a disconnect set
            // the field to null.
            if (!this.StatusUdp)
            {
                this._udpClient = new UdpClient();
                //Permite reusar, caso tenha algum problema de conexão fecha e abre novamente 
                //sem resolver o problema de bind
                this._udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);

                // IPAddress.Parse throws on a malformed configured IP, before any packet is sent.
                this._ipEndPoint = new IPEndPoint(IPAddress.Parse(this._config.Ip), this._config.Porta);

                this._udpClient.Connect(this._ipEndPoint);

                this._udpClient.Client.SendTimeout = TIMEOUT_CONEXAO_UDP;

                this._udpClient.Client.ReceiveTimeout = TIMEOUT_READ_UDP;
            }

        }

        /// <summary>
        /// Método responsável por abrir a conexão UDP
        /// </summary>
        private void BusUdpServerConnect()
        {
            if (!this.StatusUdpServer)
            {
                this._udpServer = new UdpClient();
                //Permite reusar, caso tenha algum problema de conexão fecha e abre novamente 
                //sem resolver o problema de bind
                this._udpServer.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);

                // Binds the local side (the address the client sends from) on the display's port,
                // so this must run after BusUdpConnect has connected _udpClient.
                this._udpServer.Client.Bind(new IPEndPoint(((IPEndPoint)this._udpClient.Client.LocalEndPoint).Address, this._config.Porta));

                this._udpServer.Client.SendTimeout = TIMEOUT_CONEXAO_UDP;

                this._udpServer.Client.ReceiveTimeout = TIMEOUT_READ_UDP;
            }

        }

        /// <summary>
        /// Método responsável por fechar a conexão UDP
        /// </summary>
        private void BusUdpDisconnect()
        {
            lock (this)
            {
                // The null check tests _udpClient.Client rather than _udpServer.Client, so it
                // assumes _udpClient is still set.
                if (this._udpServer != null && this._udpClient.Client != null)
                {
                    this._udpServer.Close();
                }

                this._udpServer = null;


                if (this._udpClient != null)
                {

                    if (this._udpClient.Client != null && this._udpClient.Client.Connected)
                    {
                        this._udpClient.Close();
                    }

                    this._udpClient = null;
                }
            }
        }

        /// <summary>
        /// Método responsável por fechar a conexão UDP
        /// </summary>
        private void BusUdpServerDisconnect()
        {
            lock (this)
            {
                if (this._udpServer != null && this._udpServer.Client != null)
                {
                    this._udpServer.Close();
                }

                this._udpServer = null;
            }
        }

        /// <summary>
        /// Obtém se está conectado Udp
        /// </summary>
        private bool StatusUdp
        {
            get
            {
                return this._udpClient != null && this._udpClient.Client.Connected;
            }
        }

        /// <summary>
        /// Obtém se está conectado ao UdpServer
        /// </summary>
        private bool StatusUdpServer
        {
            get
            {
                return this._udpServer != null && this._udpServer.Client != null;
            }
        }

        /// <summary>
        /// Envia a mensagem para o display
        /// </summary>
        /// <param name="mensagem">Mensagem a ser exibida</param>
        public void PutLine(string mensagem)
        {
            // Serialises sends through the shared config object so two messages never interleave
            // on the same sockets.
            lock (this._config)
            {
                BusUdpConnect();
                try
                {

                    // The receiving socket is opened before the send, so a quick reply finds it,
                    // and closed right after each reply.
                    BusUdpServerConnect();

                    this._udpClient.Send(this.COMMAND_LIMPA_INICIALIZA, this.COMMAND_LIMPA_INICIALIZA.Length);

                    // Blocks up to TIMEOUT_READ_UDP (8 s); a timeout raises SocketException, which
                    // the finally block cleans up.
                    byte[] resp = this._udpServer.Receive(ref this._ipEndPoint);

                    BusUdpServerDisconnect();
                    
                    RegistraLog("Limpa/Inicializa", resp);

                    if (resp == null || resp.Length != 4 || !resp.SequenceEqual(this.RESPONSE_LIMPA_INICIALIZA))
                    {
                        Logger.Log("Erro na Realização da Limpeza/Inicialização do aparelho!", EventLogEntryType.Information);
                        throw new Exception("Erro na Realização da Limpeza/Inicialização do aparelho!");
                    }

                    // Checked on characters before translation; the display payload is fixed at 32
                    // bytes.
                    if (mensagem.Length > 32)
                    {
                        Logger.Log(string.Format("A mensagem não deve possuir mais de 32 caracteres. Mensagem: {0}", mensagem), EventLogEntryType.Information);
                        throw new Exception(string.Format("A mensagem não deve possuir mais de 32 caracteres. Mensagem: {0}", mensagem));
                    }

                    string mensagemHexa = GetHexFromString(mensagem);

                    byte[] enviaMensagem = this.MontaComandoMensagem(mensagemHexa);
                    
                    RegistraLog("Mensagem a ser Enviada", enviaMensagem);

                    int i = 0;
                    bool sucess = false;
                    // Up to three attempts: attempts 1 and 2 swallow the error and resend, attempt
                    // 3 rethrows.
                    do
                    {
                        try
                        {
                            i++;
                            BusUdpServerConnect();

                            this._udpClient.Send(enviaMensagem, enviaMensagem.Length);

                            resp = this._udpServer.Receive(ref this._ipEndPoint);

                            BusUdpServerDisconnect();

                            RegistraLog("Mensagem Resp", resp);

                            // A 4-byte reply whose fourth byte is 0x01 counts as a failure, like a
                            // wrong length or no reply.
                            if (resp == null || resp.Length != 4 || resp[3] == 0x01)
                            {
                                Logger.Log(string.Format("Ocorreu um erro ao exibir a mensagem ou a mensagem número incorreto de bytes! Tentativa: {0}", i), EventLogEntryType.Information);
                                throw new Exception(string.Format("Ocorreu um erro ao exibir a mensagem ou a mensagem número incorreto de bytes! Tentativa: {0}", i));
                            }
                            sucess = true;
                        }
                        catch
                        {
                            if (i >= 3)
                            {
                                throw;
                            }
                        }

                    } while (!sucess);
                }
                finally
                {
                    BusUdpServerDisconnect();
                    BusUdpDisconnect();
                }
            }
        }

        /// <summary>
        /// Monta o comando com a mensagem em hexa
        /// </summary>
        /// <param name="mensagem">Mensagem em hexa</param>
        /// <returns>comando para ser enviado com a mensagem em hexa</returns>
        private byte[] MontaComandoMensagem(string mensagem)
        {
            byte[] comandoEmHexa = this.GetByteArrayFromHex(mensagem);

            // Payload is always 32 bytes, zero-padded; e.g. "OLA" gives 3 text bytes and 29 zeros.
            byte[] enviaMensagem = new byte[this.COMMAND_ENVIA_MENSAGEM.Length + 32];

            Array.Copy(this.COMMAND_ENVIA_MENSAGEM, enviaMensagem, this.COMMAND_ENVIA_MENSAGEM.Length);

            int i = 0;
            // A translated table entry longer than one byte can push the total past 32 and throw
            // IndexOutOfRange.
            for (int j = 0; j < comandoEmHexa.Length; j++)
            {
                enviaMensagem[this.COMMAND_ENVIA_MENSAGEM.Length + j] = comandoEmHexa[j];
                i++;
            }
            for (int j = i; j < 32; j++)
                enviaMensagem[this.COMMAND_ENVIA_MENSAGEM.Length + j] = 0;


            return enviaMensagem;
        }

        /// <summary>
        /// Traduz os caracteres da string para hexa
        /// </summary>
        /// <param name="mensagem">Mensagem a ser traduzida hexa</param>
        /// <returns>Mensagem traduzida hexa</returns>
        private string GetHexFromString(string mensagem)
        {
            // Stays null for an empty message, which would make GetByteArrayFromHex fail on null.
            string mensagemTraduzida = null;

            foreach (var itm in mensagem.ToCharArray())
            {
                // Characters found in the table use its hex string; others use their ASCII byte,
                // where non-ASCII becomes '?' (3F).
                if (CaracteresAcentuados.CARACTERES_ACENTURADOS.ContainsKey(itm.ToString()))
                {
                    mensagemTraduzida += CaracteresAcentuados.CARACTERES_ACENTURADOS[itm.ToString()];
                }
                else
                {
                    mensagemTraduzida += BitConverter.ToString(Encoding.ASCII.GetBytes(itm.ToString())).Replace("-", "");
                }
            }

            return mensagemTraduzida;
        }

        /// <summary>
        /// Método responsável por gerar o array de hexas a partir de uma string
        /// </summary>
        /// <param name="hexString">hexa</param>
        /// <returns>array de bytes</returns>
        private byte[] GetByteArrayFromHex(string hexString)
        {
            // Each byte needs two hex digits, so an odd length cannot be converted.
            if (hexString.Length % 2 != 0)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The binary key cannot have an odd number of digits: {0}", hexString));
            }

            byte[] arrayOfBytes = new byte[hexString.Length / 2];

            for (int i = 0; i < arrayOfBytes.Length; i++)
            {
                string byteValue = hexString.Substring(i * 2, 2);

                arrayOfBytes[i] = byte.Parse(byteValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }

            return arrayOfBytes;
        }

        /// <summary>
        /// Método responsável por registrar o log do Dispositivo
        /// </summary>
        /// <param Nome="tipoLog">nome da mensagem de log</param>
        /// <param Nome="resp">Resposta do Log</param>
        private void RegistraLog(string tipoLog, byte[] resp)
        {
            string mensagemResp = string.Empty;
            foreach (var itm in resp)
            {
                // Bytes are written without zero padding, e.g. 0x05 logs as "5" and 0xAA as "AA".
                mensagemResp += itm.ToString("x").ToUpper() + " ";
            }

            Logger.Log(tipoLog + ": " + mensagemResp, EventLogEntryType.Information);            
        }
    }
}
