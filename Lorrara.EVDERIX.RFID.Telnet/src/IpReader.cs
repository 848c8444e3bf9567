/*
 * Drives an RFID reader reached over a Telnet-style TCP connection. Request XML becomes a Config,
 * and assigning Config closes any socket and opens a new one. GetTag runs the read cycle under a
 * lock on the current Config. Start opens the socket, ReceiveBytes polls until bytes arrive, and
 * Read with ParseTelnet strips Telnet negotiation while answering it. GetLastTag then splits the
 * text by the delimiter and keeps the last matching tag, and finally the socket is closed. All
 * these methods share the single _tcpClient field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.Telnet
{
    public class IpReader : IHRFDevice
    {
        public override void setConfig(byte[] data)
        {
            // The existing socket is closed first, so an empty payload leaves the reader
            // disconnected while keeping its previous Config.
            Close();
            if (data.Length == 0)
            {
                return;
            }
            // The full Config is assigned through the property, which reconnects with the new host
            // and port at once; a failed connection throws out of setConfig.
            Config config = new Config
            {
                Ip = XMLTools.extractStringParam(data, "ip"),
                Porta = XMLTools.extractIntParam(data, "porta"),
                Delimiter = XMLTools.extractIntParam(data, "delimiter"),
                Tentativas = XMLTools.extractIntParam(data, "tentativas"),
                CaractereInicial = XMLTools.extractStringParam(data, "caractereInicial")
            };
            Config = config;
        }

        private TcpClient _tcpClient;
        private Config _config = new Config();

        /// <summary>
        /// Pause in milliseconds between drains in Read; bytes that arrive within this gap are
        /// joined into the same result.
        /// </summary>
        private const int TIME_OUT_MS = 100;

        public string LastRead { get; set; }

        public override void done()
        {
            Close();
        }

        public override byte[] getConfig()
        {
            return XMLTools.createSuccessResponse(new Dictionary<string, string>
            {
                {"device_id", DeviceName},
                {"ip", Config.Ip},
                {"porta", Config.Porta.ToString()},
                {"delimiter", Config.Delimiter.ToString()},
                {"tentativas", Config.Tentativas.ToString()},
                {"caractereInicial", Config.CaractereInicial}
            });
        }

        public bool Status => _tcpClient != null && _tcpClient.Connected;

        public Config Config
        {
            get { return _config; }
            set
            {
                // Order matters here: the old socket is closed before the settings are swapped, so
                // Open then connects using the new Ip and Porta.
                Close();
                _config = value;
                Open();
            }
        }

        public string LastBuffer { get; set; }

        public void Open()
        {
            Close();
            // The TcpClient constructor connects synchronously and throws if the host cannot be
            // reached.
            _tcpClient = new TcpClient(_config.Ip, _config.Porta);
        }

        public void Close()
        {
            // Locks on the current Config object, which GetTag also holds; C# locks are reentrant,
            // so the Close in GetTag's finally block does not block.
            lock (Config)
            {
                if (_tcpClient == null)
                {
                    return;
                }
                // Only a connected client is closed, but the reference is cleared either way, so
                // Status becomes false.
                if (_tcpClient.Connected)
                {
                    _tcpClient.Close();
                }
                _tcpClient = null;
            }
        }

        public void Start()
        {
            // Calls Open until Status is true, at most four times; an exception from Open ends the
            // loop at once.
            for (int i = 0; !Status && i < 4; i++)
            {
                if (i > 3)
                {
                    throw new Exception("Não foi possível abrir a porta.");
                }
                Open();
            }
        }

        public string GetInstanceName()
        {
            return DeviceName;
        }

        public void SetInstanceName(string name)
        {
            DeviceName = name;
        }
        private string ReceiveBytes()
        {
            try
            {
                // Polls the socket up to Config.Tentativas times, sleeping one second whenever
                // nothing is available. With the default of 10 it waits about ten seconds before
                // returning null. It returns as soon as Read produces data, and returns null if
                // the connection drops.
                int tentativas = 0;
                while (Thread.CurrentThread.IsAlive && Status)
                {
                    if (tentativas >= Config.Tentativas)
                    {
                        return null;
                    }
                    tentativas++;
                    if (_tcpClient == null)
                    {
                        return null;
                    }
                    if (_tcpClient.Available == 0)
                    {
                        Thread.Sleep(1000);
                    }
                    else
                    {
                        return Read();
                    }
                }
            }
            catch (ThreadInterruptedException e)
            {
                Logger.Log("Lorrara.EVDERIX.RFID.Telnet", "ReceiveBytes", e,
                    System.Diagnostics.EventLogEntryType.Error);
                return null;
            }
            return null;
        }

        public string Read()
        {
            // Drains whatever is buffered, waits TIME_OUT_MS, and repeats while more bytes keep
            // arriving, so a message split across packets comes back as one string.
            if (!_tcpClient.Connected) return null;
            var sb = new StringBuilder();
            do
            {
                ParseTelnet(sb);
                Thread.Sleep(TIME_OUT_MS);
            } while (_tcpClient.Available > 0);
            return sb.ToString();
        }
        /// <summary>
        /// Reads byte by byte while data is available. Ordinary bytes are appended as chars, and
        /// Telnet command sequences are consumed so they never reach the text.
        /// </summary>
        private void ParseTelnet(StringBuilder sb)
        {
            while (_tcpClient.Available > 0)
            {
                int inByte = _tcpClient.GetStream().ReadByte();
                switch (inByte)
                {
                    // An end-of-stream result of -1 and the bytes 2 and 10 are dropped from the
                    // text.
                    case -1:
                    case 2:
                    case 10:
                        continue;

                    case (int)Verbs.IAC:
                        // interpret as command
                        int inByte2 = _tcpClient.GetStream().ReadByte();
                        if (inByte2 == -1) continue;
                        switch (inByte2)
                        {
                            case (int)Verbs.IAC:
                                //literal IAC = 255 escaped, so append char 255 to string
                                sb.Append((char)inByte2);
                                break;

                            // Replies with IAC, the answering verb and the same option. Examples:
                            // IAC DO 3 gets IAC WILL 3, IAC WILL 1 gets IAC DONT 1, and IAC DO 1
                            // gets IAC WONT 1.
                            case (int)Verbs.DO:
                            case (int)Verbs.DONT:
                            case (int)Verbs.WILL:
                            case (int)Verbs.WONT:
                                // reply to all options with "WONT", unless it is SGA (suppress go ahead)
                                int inByte3 = _tcpClient.GetStream().ReadByte();
                                // If the option byte is missing, nothing is written, so no partial
                                // reply is sent.
                                if (inByte3 == -1)
                                {
                                    continue;
                                }
                                _tcpClient.GetStream().WriteByte((byte)Verbs.IAC);
                                switch (inByte3)
                                {
                                    case (int)Options.SGA:
                                        _tcpClient.GetStream().WriteByte(inByte2 == (int)Verbs.DO ? (byte)Verbs.WILL : (byte)Verbs.DO);
                                        break;
                                    default:
                                        _tcpClient.GetStream().WriteByte(inByte2 == (int)Verbs.DO ? (byte)Verbs.WONT : (byte)Verbs.DONT);
                                        break;
                                }
                                _tcpClient.GetStream().WriteByte((byte)inByte3);
                                break;

                            // Any other command byte after IAC is consumed and discarded.
                            default:
                                break;
                        }
                        break;

                    default:
                        sb.Append((char)inByte);
                        break;
                }
            }
        }

        /// <summary>
        /// Example: with Delimiter 13 and the buffer "A1\rB2\r", the split gives A1 and B2, and B2
        /// is returned. The raw buffer goes back through the out parameter even when no tag
        /// survives.
        /// </summary>
        private string GetLastTag(out string buffer)
        {
            buffer = ReceiveBytes();
            if (string.IsNullOrEmpty(buffer))
                return null;
            var tags = buffer.Split(new[] { (char)Config.Delimiter }, StringSplitOptions.RemoveEmptyEntries);
            tags = IgnoreTags(tags, Config.CaractereInicial);
            if (tags.Length == 0)
            {
                return null;
            }
            return tags[tags.Length - 1];
        }

        /// <summary>
        /// Returns the tags unchanged when no prefix is set; otherwise it keeps the tags that start
        /// with any comma-separated prefix, grouped in prefix order. Example: prefixes "B,A" and
        /// tags A1, B2, A3 give B2, A1, A3, so GetLastTag returns A3. A tag that matches two
        /// prefixes appears twice.
        /// </summary>
        private static string[] IgnoreTags(string[] tags, string caractereInicial)
        {
            if (string.IsNullOrEmpty(caractereInicial) || tags == null)
            {
                return tags;
            }
            var tagsValidas = new List<string>();

            var caracteresIniciais = caractereInicial.Split(',');
            foreach (var caracteres in caracteresIniciais)
            {
                tagsValidas.AddRange(tags.Where(x => x.StartsWith(caracteres)));
            }
            return tagsValidas.ToArray();
        }

        /// <summary>
        /// Leaves the dictionary untouched.
        /// </summary>
        public void SetTag(IDictionary<string, string> dictionary)
        {
        }

        public void GetTag(IDictionary<string, string> dictionary)
        {
            // The whole connect, read and close cycle runs under the Config lock, so GetTag calls
            // that see the same Config object run one at a time. The finally block drops the
            // socket even if reading throws.
            lock (Config)
            {
                try
                {
                    Start();
                    string buffer;
                    // placa_cavalo is added with a null value when no tag was found;
                    // Dictionary.Add throws if the key already exists, so the dictionary must
                    // arrive without it.
                    dictionary.Add("placa_cavalo", GetLastTag(out buffer));
                    if (!string.IsNullOrEmpty(buffer))
                    {
                        // The raw received text is returned Base64-encoded from its UTF-8 bytes,
                        // and only when something was received.
                        dictionary.Add("buffer", Convert.ToBase64String(Encoding.UTF8.GetBytes(buffer)));
                    }
                }
                finally
                {
                    Close();
                }
            }
        }

        public void GetPropriedades(IDictionary<string, string> parameters)
        {
            // Clears first, so the caller gets exactly these three entries; leitura and timeout
            // carry null values.
            parameters.Clear();
            parameters.Add("leitura", null);
            parameters.Add("timeout", null);
            parameters.Add("reset", "0");
        }

        /// <summary>
        /// Telnet option and command codes used by ParseTelnet; SGA is the only option the reader
        /// agrees to.
        /// </summary>
        private enum Options
        {
            SGA = 3
        }

        private enum Verbs
        {
            WILL = 251,
            WONT = 252,
            DO = 253,
            DONT = 254,
            IAC = 255
        }
    }
}
