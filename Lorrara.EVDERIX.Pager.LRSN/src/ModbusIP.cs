/*
 * Talks to a pager server over TCP, exchanging one XML element per CRLF-terminated line.
 * EnviaComandoPager drives a whole exchange: BusConnect opens the socket, reads the greeting and
 * logs in, then the page request is written and status lines are read until a final one arrives,
 * and BusDisconnect runs afterwards in every case. Config holds the address, credentials and
 * vibration text; setConfig fills it and getConfig echoes it. The connection fields _tcpClient, _s
 * and _sr are shared by these calls, and Status tells whether a live connection already exists.
 */
using System;
using Lorrara.EVDERIX.Lib;
using System.IO;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Threading;

namespace Lorrara.EVDERIX.Pager.LRSN
{
    public class ModbusIP : IHRFDevice
    {
        /// <summary>
        /// Read and write timeout for the socket stream, in milliseconds; a ReadLine that gets no
        /// data within 3 s throws an IOException.
        /// </summary>
        private const int TIMEOUT_CONEXAO = 3000;
        /// <summary>
        /// Longest gap allowed between EINPROGRESS status lines before EnviaComandoPager gives up;
        /// the window restarts at each progress line.
        /// </summary>
        private const int TIMEOUT_PAGEREPROGRESS = 60000;

        /// <summary>
        /// {0} and {1} take the whole user and passwd attributes, or stay empty for a login without
        /// credentials.
        /// </summary>
        private const string XML_LOGIN = "<Login {0} {1} services=\"NetPage\" />";
        /// <summary>
        /// {0} takes the id and pager attributes and {1} takes the message attribute; system_id is
        /// fixed at 0.
        /// </summary>
        private const string XML_PAGE_REQUEST = "<PageRequest {0} system_id=\"0\" {1}> </PageRequest>";

        /// <summary>
        /// BusConnect and EnviaComandoPager read these settings on each call, so changes made by
        /// setConfig apply to the next connection.
        /// </summary>
        public Config Config = new Config();

        private TcpClient _tcpClient;
        private Stream _s;
        private StreamReader _sr;

        public override void init()
        {
        }

        /// <summary>
        /// Returns the settings under the same keys that setConfig reads, plus device_id taken from
        /// DeviceName.
        /// </summary>
        public override byte[] getConfig()
        {
            return XMLTools.createSuccessResponse(new System.Collections.Generic.Dictionary<string, string>() { 
                { "device_id", DeviceName}, 
                { "ip", Config.Ip},
                { "porta", Convert.ToString(Config.Porta)},
                { "usuario", Config.Usuario},
                { "senha", Config.Senha},
                { "tipoVibracao", Convert.ToString(Config.TipoVibracao)},

            });
        }

        public override void setConfig(byte[] data)
        {
            // An empty payload keeps the current settings, including the defaults from Config.
            if (data.Length == 0)
                return;

            Config.Ip = XMLTools.extractStringParam(data, "ip");
            Config.Porta = XMLTools.extractIntParam(data, "porta");
            Config.Usuario = XMLTools.extractStringParam(data, "usuario");
            Config.Senha = XMLTools.extractStringParam(data, "senha");
            Config.TipoVibracao = XMLTools.extractStringParam(data, "tipoVibracao");
    
        }

        /// <summary>
        /// Connects and logs in only when no live connection exists; if one is already open, it
        /// just drops buffered unread text. It throws when the greeting never arrives or the login
        /// is refused, and it leaves the socket for BusDisconnect to close.
        /// </summary>
        public void BusConnect()
        {
            if (!Status)
            {
                this._tcpClient = new TcpClient(Config.Ip, Config.Porta);
                this._s = _tcpClient.GetStream();
                this._sr = new StreamReader(_s);
                this._s.WriteTimeout = TIMEOUT_CONEXAO;
                this._sr.BaseStream.ReadTimeout = TIMEOUT_CONEXAO;
                //Aguardanda a resposta
                int count = 0;
                // Polls at most 10 times at 100 ms, so the greeting gets about one second to
                // arrive.
                while (this._tcpClient.Available <= 0 && count < 10)
                {
                    count++;
                    System.Threading.Thread.Sleep(100);
                }

                if (this._tcpClient.Available > 0)
                {
                    //Recupera a resposta
                    string response = _sr.ReadLine();
                    var lrsn = GetXmlDeserialized<LRSN>(response);
                    // Credentials go out only when the greeting asks for "passwd" and both user
                    // and password are set; escaping keeps the attributes well formed, so a user
                    // a&b is sent as user="a&amp;b".
                    byte[] requestLogin = null;
                    //Envia o login
                    if (lrsn.Login == "passwd" && !string.IsNullOrEmpty(Config.Usuario) && !string.IsNullOrEmpty(Config.Senha))
                    {
                        requestLogin = GetBytes(string.Format(XML_LOGIN, "user=\"" + SecurityElement.Escape(Config.Usuario) + "\"", "passwd=\"" + SecurityElement.Escape(Config.Senha) + "\""));
                    }
                    else
                    {
                        requestLogin = GetBytes(string.Format(XML_LOGIN, string.Empty, string.Empty));
                    }

                    this._s.Write(requestLogin, 0, requestLogin.Length);
                    // The login reply must be the next line and must arrive within the 3 s read
                    // timeout.
                    response = _sr.ReadLine();
                    var loginAck = GetXmlDeserialized<LoginAck>(response);
                    if (loginAck.Ret != ResultCodes.ESUCCESS)
                    {
                        Logger.Log("Não foi possivel realizar login no serviço dos Pagers. Result Code: " + loginAck.Ret.ToString(), EventLogEntryType.Information);
                        throw new Exception("Não foi possivel realizar login no serviço dos Pagers. Result Code: " + loginAck.Ret.ToString());
                    }

                }
                else
                {
                    Logger.Log("Não foi possivel realizar login no serviço dos Pagers. Não houve resposta do protocolo LRSN", EventLogEntryType.Information);
                    throw new Exception("Não foi possivel realizar login no serviço dos Pagers. Não houve resposta do protocolo LRSN");
                }
            }
            else
                this._sr.DiscardBufferedData();
        }

        /// <summary>
        /// Works after a partial or failed connect: each field is checked for null, a failing
        /// reader close is ignored, and resetting _tcpClient makes Status false, so the next
        /// BusConnect opens a new connection.
        /// </summary>
        public void BusDisconnect()
        {
            lock (this)
            {
                if (this._sr != null)
                {
                    try
                    {
                        this._sr.Close();
                    }
                    catch { }
                }

                if (this._tcpClient == null)
                    return;

                if (this._tcpClient.Connected)
                    this._tcpClient.Close();

                this._tcpClient = null;

            }
        }


        /// <summary>
        /// Sends one page and waits for its final status. Any result other than ESUCCESS for this
        /// pager throws, and the finally block closes the connection either way, so each page uses
        /// its own connection.
        /// </summary>
        public void EnviaComandoPager(string pagerId)
        {

            try
            {
                this.BusConnect();

                string pagerIdXml = SecurityElement.Escape(pagerId);
                // For pager 42 with the default vibration, this sends <PageRequest id="42"
                // pager="2;42" system_id="0" message="Flash30Sec"> </PageRequest> followed by CR
                // LF.
                var requestVibracao = GetBytes(
                                    string.Format(XML_PAGE_REQUEST,
                                        "id=\"" + pagerIdXml + "\" pager=\"2;" + pagerIdXml + "\"",
                                        "message=\"" + SecurityElement.Escape(Config.TipoVibracao) + "\"")
                                     );

                this._s.Write(requestVibracao, 0, requestVibracao.Length);

                // flagSleep turns on after the first EINPROGRESS; until then, each ReadLine simply
                // blocks for up to the 3 s read timeout.
                bool flagSleep = false;
                DateTime dtUltimaResposta = DateTime.Now;
                PageRequestStatus prs;

                while (true)
                {
                    // While a page is in progress and nothing has been received or buffered, the
                    // loop sleeps one second and retries until 60 s have passed since the last
                    // progress line.
                    if (flagSleep && this._tcpClient.Available == 0 && this._sr.Peek() < 0)
                    {
                        if (DateTime.Now.Subtract(dtUltimaResposta).TotalMilliseconds < TIMEOUT_PAGEREPROGRESS)
                        {
                            Thread.Sleep(1000); //tempo a espera de resposta
                            continue;
                        }
                    }


                    // Reached with nothing to read only after that 60 s window is used up: with
                    // progress at time t and silence afterwards, the first check past t+60 s
                    // throws.
                    if (flagSleep && this._tcpClient.Available == 0 && this._sr.Peek() < 0)
                    {
                        if (DateTime.Now.Subtract(dtUltimaResposta).TotalMilliseconds >= TIMEOUT_PAGEREPROGRESS)
                        {
                            Logger.Log("Não houve resposta do protocolo LRSN sobre status do Pager.", EventLogEntryType.Information);
                            throw new Exception("Não houve resposta do protocolo LRSN sobre status do Pager.");
                        }
                    }

                    string response = _sr.ReadLine();
                    var prsTemp = GetXmlDeserialized<PageRequestStatus>(response);

                    // A progress line for another pager does not keep the wait going; it ends the
                    // loop as a final status and then fails the id check below.
                    if (prsTemp.Id == pagerId && prsTemp.Ret == ResultCodes.EINPROGRESS){ //continua aguardando a Resposta
                        flagSleep = true;
                        dtUltimaResposta = DateTime.Now;
                        Thread.Sleep(1000);
                        continue;
                    }

                    prs = prsTemp;
                    break;


                }
                // Only a success line that names this exact pager returns normally; any other
                // code, such as EFAIL, or a different id is logged and thrown.
                if (prs.Id == pagerId && prs.Ret == ResultCodes.ESUCCESS){//finaliza
                    return;
                }
                else
                {
                    Logger.Log("Erro ao verificar status do Pager. Pager: " + prs.Id + " Result Code: " + prs.Ret.ToString(), EventLogEntryType.Information);
                    throw new Exception("Erro ao verificar status do Pager. Pager: " + prs.Id + " Result Code: " + prs.Ret.ToString());
                }

            }
            finally
            {
                this.BusDisconnect();
            }

        }


        #region [ AUXILIARES ]
        /// <summary>
        /// True only while a TcpClient exists and reports Connected, which reflects the most recent
        /// socket operation rather than a fresh check.
        /// </summary>
        internal bool Status
        {
            get
            {
                return this._tcpClient != null && this._tcpClient.Connected;
            }
        }


        /// <summary>
        /// Encodes to ASCII and adds CR LF, the line ending the server's replies are read by;
        /// "&lt;A/&gt;" (4 chars) becomes 6 bytes ending in 13, 10. Non-ASCII characters become
        /// '?'.
        /// </summary>
        internal byte[] GetBytes(string msg)
        {
            byte[] p = ASCIIEncoding.ASCII.GetBytes(msg);
            byte[] l = new byte[msg.Length + 2];

            for (int i = 0; i <= p.Length - 1; i++)
            {
                l[i] = p[i];

            }

            l[l.Length - 2] = 13; //CR
            l[l.Length - 1] = 10; //LF

            return l;

        }

        /// <summary>
        /// Parses one reply line into T; DTDs are ignored and no resolver is set, so a line cannot
        /// make the parser fetch outside content. A line that is not the expected element throws
        /// InvalidOperationException.
        /// </summary>
        internal T GetXmlDeserialized<T>(string message)
        {
            var x = new XmlSerializer(typeof(T));
            T objResult;
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (var reader = new StringReader(message))
            using (var xmlReader = XmlReader.Create(reader, settings))
            {
                objResult = (T)x.Deserialize(xmlReader);
            }
            return objResult;
        }

        #endregion
    }
}
