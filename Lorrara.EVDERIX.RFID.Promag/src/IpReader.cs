/*
 * Talks to an RFID reader over a TCP connection and turns its replies into a tag code. Settings
 * come from the request XML in setConfig, and assigning Config closes any connection and opens a
 * new one at once. GetTag locks the Config object and connects with Start. It then waits for bytes
 * in ReceiveBytes, which reads through Receive, picks out the newest framed 10-character value in
 * GetValue, formats it in Codificado, and always closes the connection afterwards. Read and
 * ParseTelnet read the same connection byte by byte and answer Telnet option negotiation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using Lorrara.EVDERIX.Lib;
using System.Text.RegularExpressions;

namespace Lorrara.EVDERIX.RFID.Promag
{
    public class IpReader : IHRFDevice
    {
        #region Field, Properties and Builders
        /// <summary>
        /// Pause in milliseconds between passes in Read; data that arrives within it keeps Read
        /// looping.
        /// </summary>
        private const int TIME_OUT_MS = 100;

        /// <summary>
        /// Telnet command byte values recognised by ParseTelnet.
        /// </summary>
        private enum Verbs
        {
            WILL = 251,
            WONT = 252,
            DO = 253,
            DONT = 254,
            IAC = 255
        };

        /// <summary>
        /// The only option number ParseTelnet agrees to; it refuses every other option.
        /// </summary>
        private enum Options
        {
            SGA = 3
        };

        public String LastRead { get; set; }        
        /// <summary>
        /// True only while a client exists and reports itself connected; ReceiveBytes stops waiting
        /// once this turns false.
        /// </summary>
        public bool Status { get { return _tcpClient != null && _tcpClient.Connected; } }       
        /// <summary>
        /// Assigning a value reconnects: the old connection is closed, the new value is stored, and
        /// Open connects to it, so a failed connect throws from the setter after the new settings
        /// are already in place.
        /// </summary>
        public Config Config {
            get { return _config; }
            set
            {
                Close();
                _config = value;
                Open();
            }
        }

        public String LastBuffer { get; set; }
        Config _config = new Config();
        TcpClient _tcpClient;

        /// <summary>
        /// Always drops the current connection first. An empty payload keeps the previous settings;
        /// otherwise ip, porta and tentativas are read from the XML and assigned through Config,
        /// which connects to the new address.
        /// </summary>
        public override void setConfig(byte[] data)
        {
            Close();

            if (data.Length == 0)
                return;

            var config = new Config
            {
                Ip = XMLTools.extractStringParam(data, "ip"),
                Porta = XMLTools.extractIntParam(data, "porta"),
                Tentativas = XMLTools.extractIntParam(data, "tentativas")
            };

            Config = config;
        }

        public override void done()
        { 
            Close();
        }

        /// <summary>
        /// Reports the instance name plus the current address, port and retry count, with the
        /// numbers written as decimal text.
        /// </summary>
        public override byte[] getConfig()
        {
            IDictionary<String, String> dictionary = new Dictionary<string, string>() {
                { "device_id", DeviceName }, { "ip", Config.Ip },
                { "porta", Config.Porta.ToString() },
                { "tentativas", Config.Tentativas.ToString() } };

            return XMLTools.createSuccessResponse(dictionary);
        }

        // Abre a comunicação
        public void Open()
        {
            // Closing first leaves no earlier client open; the TcpClient constructor connects
            // before it returns.
            Close();
            _tcpClient = new TcpClient(_config.Ip, _config.Porta);
        }

        // Fecha a comunicação
        public void Close()
        {
            // Locks the current Config object, which GetTag also locks; because Monitor locks are
            // reentrant, GetTag's finally block can call this while it already holds the lock.
            lock (Config)
            {
                if (_tcpClient == null)
                    return;
                if (_tcpClient.Connected)
                {
                    _tcpClient.Close();
                }
                // Setting the field to null makes Status false, which lets ReceiveBytes notice the
                // close.
                _tcpClient = null;
            }
        }

        // Tenta iniciar as comunicações
        public void Start()
        {
            // Makes up to four Open attempts and stops as soon as Status is true; a reader that is
            // already connected makes none.
            for (var i = 0; (!Status && i < 4); i++)
            {
                if (i > 3)
                {
                    throw new Exception("Não foi possível abrir a porta.");
                }

                this.Open();
            }
        }

        /// <summary>
        /// Recupera o nome da instancia
        /// </summary>
        /// <returns>nome da instancia</returns>
        public string GetInstanceName()
        {
            return DeviceName;
        }

        /// <summary>
        /// Altera o nome da instancia
        /// </summary>
        /// <param name="name">nome da instancia</param>
        public void SetInstanceName(String name)
        {
            DeviceName = name;
        }

        #endregion

        #region Métodos
        // Método que prepara para recepcinar os bytes através do endereço IP
        private string ReceiveBytes()
        {
            try
            {
                // Counts waiting rounds against Config.Tentativas.
                int retries = 0;

                System.Threading.Thread.Sleep(250);

                // Bytes already waiting are read and discarded, so only a reply that arrives after
                // this point is parsed.
                if (_tcpClient.Available > 0)
                {
                    // clean same command duplicated
                    Byte[] buffer = new Byte[_tcpClient.Available];
                    Receive(_tcpClient.Client, buffer, 0, buffer.Length, 500);
                }

                while (System.Threading.Thread.CurrentThread.IsAlive && Status)
                {
                    // Checked before the count goes up, so Tentativas 10 allows at most ten
                    // rounds, about ten seconds when nothing arrives, and zero or less returns
                    // null at once.
                    if (retries >= Config.Tentativas)
                        return null;

                    retries++;

                    if (_tcpClient == null)
                        return null;

                    // No data yet: wait one second, which uses up a round.
                    if (_tcpClient.Available == 0)
                    {
                        System.Threading.Thread.Sleep(1000);
                        continue;
                    }

                    // Gives the rest of a message time to arrive so it can be read in one piece.
                    System.Threading.Thread.Sleep(250);

                    if (_tcpClient == null)
                        return null;

                    // Sized to exactly what is available now; bytes that arrive later are left
                    // unread.
                    Byte[] buffer = new Byte[_tcpClient.Available];

                    return Receive(_tcpClient.Client, buffer, 0, buffer.Length, 1000);
                }
            }

            catch (System.Threading.ThreadInterruptedException exp)
            {
                // An interrupted sleep is logged and treated as no reply.
                Logger.Log("Lorrara.EVDERIX.RFID.Promag.IpReader", "ReceiveBytes", exp, System.Diagnostics.EventLogEntryType.Error);
                return null;
            }

            return null;
        }

        // Método que recepciona os bytes através do endereço de IP
        public string Receive(Socket socket, byte[] buffer, int offset, int size, int timeout)
        {
            // The deadline is measured in milliseconds from this tick count.
            var startTickCount = Environment.TickCount;
            var received = 0;
            var response = string.Empty;

            while (Environment.TickCount <= (startTickCount + timeout))
            {
                try
                {
                    // Once data is readable, it is appended to the buffer after the bytes already
                    // received.
                    if (socket.Poll(timeout, SelectMode.SelectRead))
                    {
                        received += socket.Receive(buffer, offset + received, size - received, SocketFlags.None);
                        // Decodes the whole buffer, including slots not yet filled, so the first
                        // successful receive into a non-empty buffer returns.
                        response = Encoding.UTF8.GetString(buffer, 0, buffer.Length);

                        if (!string.IsNullOrEmpty(response))
                            return response;
                    }
                }

                catch (SocketException ex)
                {
                    // Non-blocking conditions are retried after a short pause; any other socket
                    // error goes up to the caller.
                    if (ex.SocketErrorCode != SocketError.WouldBlock
                        && ex.SocketErrorCode != SocketError.IOPending
                        && ex.SocketErrorCode != SocketError.NoBufferSpaceAvailable)
                    {
                        throw;
                    }

                    // socket buffer is probably empty, wait and try again
                    System.Threading.Thread.Sleep(5);
                }

                // The buffer is full; with size zero this returns the empty string on the first
                // pass.
                if (received >= size)
                    return response;
            }

            // The deadline passed without any data.
            return null;
        }

        // Método que faz a leitura dos bytes 
        public string Read()
        {
            // Needs Open to have created a client; a disconnected client yields null.
            if (!_tcpClient.Connected)
                return null;

            var sb = new StringBuilder();

            // Keeps parsing while more bytes turn up within TIME_OUT_MS of the last pass, so a
            // reply split across packets is joined.
            do
            {
                ParseTelnet(sb);

                System.Threading.Thread.Sleep(TIME_OUT_MS);
            } while (_tcpClient.Available > 0);

            return sb.ToString();
        }

        // Método que faz a leitura dos dados passados
        private void ParseTelnet(StringBuilder sb)
        {
            // Consumes only bytes already buffered and never waits for more.
            while (_tcpClient.Available > 0)
            {
                int input = _tcpClient.GetStream().ReadByte();

                switch (input)
                {
                    // End of stream and byte 2 are dropped from the text.
                    case (-1):
                    case 2:
                        continue;

                    // A Telnet command: the next byte says which one.
                    case (int)Verbs.IAC:
                        // interpret as command
                        int inputverb = _tcpClient.GetStream().ReadByte();

                        if (inputverb == -1)
                            continue;

                        // Verbs other than those listed below are consumed and dropped.
                        switch (inputverb)
                        {
                            case (int)Verbs.IAC:
                                //literal IAC = 255 escaped, so append char 255 to string
                                sb.Append((char)inputverb);
                                break;

                            case (int)Verbs.DO:
                            case (int)Verbs.DONT:
                            case (int)Verbs.WILL:
                            case (int)Verbs.WONT:
                                // reply to all options with "WONT", unless it is SGA (suppress go ahead)
                                int inputoption = _tcpClient.GetStream().ReadByte();

                                // A missing option byte abandons the reply.
                                if (inputoption == -1)
                                    continue;

                                // Answers with three bytes, IAC then a verb then the option. For
                                // example, DO 3 gets IAC WILL 3 and DO 1 gets IAC WONT 1, while
                                // WILL, WONT or DONT get DO for option 3 and DONT for any other
                                // option.
                                _tcpClient.GetStream().WriteByte((byte)Verbs.IAC);

                                if (inputoption == (int)Options.SGA)
                                    _tcpClient.GetStream().WriteByte(
                                        inputverb == (int)Verbs.DO ? (byte)Verbs.WILL : (byte)Verbs.DO);
                                else
                                    _tcpClient.GetStream().WriteByte(
                                        inputverb == (int)Verbs.DO ? (byte)Verbs.WONT : (byte)Verbs.DONT);

                                _tcpClient.GetStream().WriteByte((byte)inputoption);
                                break;
                        }

                        break;

                    default:
                        // Line feeds are dropped; every other byte, carriage returns included, is
                        // appended as a character.
                        if (input == 10)
                            break;

                        sb.Append((char)input);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns null when nothing arrives or no framed value is found; the raw reply is passed
        /// out through buffer in both cases so callers can report it.
        /// </summary>
        private String GetLastTag(out string buffer)
        {
            buffer = ReceiveBytes();

            if (String.IsNullOrEmpty(buffer))
                return null;

            var result = GetValue(buffer);

            if (result == null)
                return null;

            return Codificado(result);
        }
        /// <summary>
        /// Expects a 10-character hex string: characters 4 to 5 become a three-digit decimal and
        /// characters 6 to 9 a five-digit decimal. For 1234AB01F4, AB is 171 and 01F4 is 500, which
        /// gives 171 00500; characters 0 to 3 are not used.
        /// </summary>
        private String Codificado(String result)
        {
            return String.Format("{0} {1}",
                int.Parse(result.Substring(4, 2), NumberStyles.HexNumber).ToString().PadLeft(3, '0'),
                int.Parse(result.Substring(6, 4), NumberStyles.HexNumber).ToString().PadLeft(5, '0'));
        }
        #endregion

        /// <summary>
        /// Strips spaces, turns each pair of hex digits into a byte, then decodes the bytes as
        /// UTF-8; "41 42" gives "AB", and an odd trailing digit is ignored.
        /// </summary>
        public static string FromHex(string hex)
        {
            hex = hex.Replace(" ", "");

            byte[] raw = new byte[hex.Length / 2];

            for (int i = 0; i < raw.Length; i++)
            {
                raw[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }

            return Encoding.UTF8.GetString(raw);
        }

        /// <summary>
        /// Splits the reply on byte 3 and scans the segments before the last one from newest to
        /// oldest, taking the first with exactly 13 characters; the piece after the last byte 3 is
        /// never examined.
        /// </summary>
        private static string GetValue(string buffer)
        {
            string str = buffer;
            string[] strArray = Regex.Split(str, Convert.ToChar((byte)3).ToString());

            for (int i = strArray.Length - 1; i > 0; i--)
            {
                string y = strArray[i - 1];

                if (y.Length == 13)
                {
                    str = y;

                    // NULs become spaces and are trimmed, text before byte 2 is cut off, then the
                    // markers, CRLF and NULs are removed, so byte 2 followed by ten characters and
                    // CRLF reduces to those ten characters.
                    str = str.Replace('\0', ' ').Trim();
                    int index = str.IndexOf(Convert.ToChar((byte)2));
                    str = str.Substring(index);
                    str = str.Replace(Convert.ToChar(2), '\0');
                    str = str.Replace(Convert.ToChar(3), '\0');
                    str = str.Replace("\r\n", "");
                    str = str.Replace("\0", "");

                    // Only the newest 13-character segment is tried; if it does not reduce to ten
                    // characters the result is null.
                    if (str.Length != 10)
                        break;

                    return str;
                }
            }

            return null;
        }

        public void SetTag(IDictionary<string, string> dictionary)
        {
            // Método não implementado.
        }

        /// <summary>
        /// Holds the Config lock for the whole connect, wait and read, which can last several
        /// seconds, and always closes afterwards, so each call opens a fresh connection.
        /// placa_cavalo may be null, and the raw reply is added base64-encoded only when it is
        /// non-empty. Add throws on existing keys, so a fresh dictionary is expected.
        /// </summary>
        public void GetTag(IDictionary<string, string> dictionary)
        {
            string buffer;

            lock (Config)
            {
                try
                {
                    Start();

                    dictionary.Add("placa_cavalo", GetLastTag(out buffer));

                    if (!string.IsNullOrEmpty(buffer))
                        dictionary.Add("buffer", Convert.ToBase64String(Encoding.UTF8.GetBytes(buffer)));
                }

                finally
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Replaces any existing contents with three fixed entries: leitura and timeout have null
        /// values and reset is 0.
        /// </summary>
        public void GetPropriedades(IDictionary<String, String> parameters)
        {
            parameters.Clear();
            parameters.Add("leitura", null);
            parameters.Add("timeout", null);
            parameters.Add("reset", "0");
        }
    }
}
