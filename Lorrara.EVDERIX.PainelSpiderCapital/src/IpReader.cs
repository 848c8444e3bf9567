/*
 * Sends text to a display over TCP, framing each message as a hex string of header, effects code,
 * encoded text, trailer and check byte, then converting it to raw bytes. The action classes get an
 * instance from the device factory and call setConfig, getConfig or PutLine. PutLine connects
 * through Open, encodes the text with ReplaceHexCaractares and GetHexFromString, and computes the
 * check byte with CalcularBcc and CalculateShiftLeft. It ends in Close, which resets the
 * connection fields that Open set.
 */
#region

namespace Lorrara.EVDERIX.PainelSpiderCapital
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net.Sockets;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;

    using Lib;

    #endregion

    public class IpReader : IHRFDevice
    {

        #region Fields

        /// <summary>
        /// The {0} slot receives the frame length as two hex digits, computed in PutLine.
        /// </summary>
        private const string ASC_HEADER = "01020182{0}30";

        private const string ASC_END = "0003";

        private TcpClient _tcpClient;

        private StreamReader _sr;

        private NetworkStream _s;

        /// <summary>
        /// Maps accented letters to the hex pair GetHexFromString emits in place of the character
        /// code.
        /// </summary>
        public static Dictionary<string, string> CaracteresAcentuados;

        #endregion

        /// <summary>
        /// setConfig replaces this object entirely, and PutLine locks on the current instance while
        /// sending.
        /// </summary>
        public Config Config = new Config();
        #region Methods

        /// <summary>
        /// Empty data keeps the current Config; otherwise every field is taken from data at once,
        /// so none keeps an earlier value. Convert.ToInt32 turns a null porta string into 0 and
        /// throws FormatException on non-numeric text.
        /// </summary>
        public override void setConfig(byte[] data)
        {
            if (data.Length == 0)
            {
                return;
            }

            this.Config = new Config()
                              {
                                  Porta = Convert.ToInt32(XMLTools.extractStringParam(data, "porta")),
                                  Ip = XMLTools.extractStringParam(data, "ip"),
                                  CheckRetorno = XMLTools.extractIntParam(data, "check"),
                                  NumeroEnvios = XMLTools.extractIntParam(data, "num_envios"),
                                  Efeitos = XMLTools.extractStringParam(data, "efeitos"),
                                  RetornoSucesso = XMLTools.extractIntParam(data, "retorno_ok")
                              };
        }

        public override void done()
        {
            this.Close();
        }

        /// <summary>
        /// Uses the parameter names that setConfig reads, plus device_id; retorno_ok is null when
        /// RetornoSucesso has no value.
        /// </summary>
        public override byte[] getConfig()
        {
            var retParam = new Dictionary<string, string>();
            retParam["device_id"] = this.DeviceName;
            retParam["ip"] = this.Config.Ip;
            retParam["porta"] = this.Config.Porta.ToString();
            retParam["check"] = this.Config.CheckRetorno.ToString();
            retParam["num_envios"] = this.Config.NumeroEnvios.ToString();
            retParam["efeitos"] = this.Config.Efeitos;
            retParam["retorno_ok"] = this.Config.RetornoSucesso.HasValue ? this.Config.RetornoSucesso.ToString() : null;
            return XMLTools.createSuccessResponse(retParam, null);

        }

        public bool Status
        {
            get
            {
                return this._tcpClient != null && this._tcpClient.Connected;
            }
        }

        /// <summary>
        /// Sends the frame NumeroEnvios times, 2 seconds apart, and gives each send up to three
        /// attempts. A thrown exception or a wrong reply byte counts as a failed attempt, and the
        /// third failure propagates. The finally block closes the connection on both success and
        /// failure.
        /// </summary>
        internal void PutLine(string mensagem)
        {
            lock (this.Config)
            {
                this.Open();
                try
                {
                    // Zero or negative NumeroEnvios still sends once.
                    for (var j = 0; j < (this.Config.NumeroEnvios > 0 ? this.Config.NumeroEnvios : 1); j++)
                    {
                        if (j > 0)
                        {
                            Thread.Sleep(2000);
                        }

                        mensagem = this.ReplaceHexCaractares(mensagem);

                        var efeitos = string.IsNullOrEmpty(this.Config.Efeitos) ? "C509" : this.Config.Efeitos;

                        // The length is text characters plus effects bytes plus 2. For example,
                        // text "OLA" with effects "C509" gives 3 + 2 + 2 = 7, padded to "07", so
                        // the header is "010201820730".
                        string header = string.Format(
                            ASC_HEADER, string.Format("{0:x}", mensagem.Length + (efeitos.Length / 2) + 2).PadLeft(2, '0'));

                        var msgEscape = IpReader.GetHexFromString(mensagem);

                        string data = header + efeitos + msgEscape + ASC_END;

                        // CalcularBcc drops the leading zero, so 0x0A comes back as "A"; padding
                        // it to "0A" keeps the frame in whole byte pairs.
                        data += this.CalcularBcc(data).PadLeft(2, '0');

                        byte[] sendbytes = IpReader.GetByteArrayFromHex(data.ToUpper());

                        var i = 0;
                        var sucesso = false;
                        do
                        {
                            try
                            {
                                i++;
                                this._s.Write(sendbytes, 0, sendbytes.Length);
                                this._s.Flush();

                                // A reply slower than 500 ms throws IOException, which the catch
                                // counts as a failed attempt.
                                this._s.ReadTimeout = 500;

                                if (this.Config.CheckRetorno == 1)
                                {
                                    // ReadByte returns -1 if the peer has closed the stream. When
                                    // RetornoSucesso is null, the expected reply is 6.
                                    var res = this._s.ReadByte();
                                    if (res != (this.Config.RetornoSucesso ?? 6))
                                    {
                                        throw new Exception("falha na tentativa de enviar mensagem!");
                                    }
                                }
                                sucesso = true;
                            }
                            catch
                            {
                                // Failures on attempts 1 and 2 are swallowed and the frame is
                                // written again; the third failure rethrows out of both loops.
                                if (i >= 3)
                                {
                                    throw;
                                }
                            }
                        }
                        while (!sucesso);
                    }
                }
                finally
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Skips the first hex pair, then XORs each following pair into a running value and shifts
        /// that value left one bit after every step, dropping the top bit. For pairs 02, 01, 82: 02
        /// shifts to 04; 04^01=05 shifts to 0A; 0A^82=88 shifts to 10.
        /// </summary>
        private string CalcularBcc(string valor)
        {
            var xor = 0;
            for (var i = 2; i < valor.Length; i += 2)
            {
                var sub = valor.Substring(i, 2);

                var hex = int.Parse(sub, NumberStyles.HexNumber);
                var xorResul = xor ^ hex;
                xor = this.CalculateShiftLeft((byte)xorResul);
            }

            return IpReader.GetHexFromByte((byte)xor);
        }

        /// <summary>
        /// Reads each (hh) group as a hex code point and replaces it with that character, so
        /// "A(41)" becomes "AA". Groups that fail to convert stay as written because the exception
        /// is ignored.
        /// </summary>
        private string ReplaceHexCaractares(string mensagem)
        {
            var ocurrences = this.GetSubStrings(mensagem, "(", ")");

            var enumerable = ocurrences as IList<string> ?? ocurrences.ToList();
            if (ocurrences == null || !enumerable.Any())
            {
                return mensagem;
            }

            foreach (var ocurrence in enumerable)
            {
                try
                {
                    var hexStr = char.ConvertFromUtf32(Convert.ToInt32(ocurrence, 16));

                    mensagem = mensagem.Replace(string.Format("({0})", ocurrence), hexStr);
                }
                catch
                {
                    // ignorar 
                }
            }

            return mensagem;
        }

        /// <summary>
        /// Spaces are removed first. An odd digit count drops the last digit because the array
        /// length rounds down, so "0A 1" gives the single byte 0x0A.
        /// </summary>
        public static byte[] FromHex(string hex)
        {
            hex = hex.Replace(" ", "");  // remove spaces if any
            byte[] raw = new byte[hex.Length / 2];
            for (int i = 0; i < raw.Length; i++)
            {
                raw[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }

            return raw;
        }

        /// <summary>
        /// The non-greedy group stops at the nearest end, so "(41)(42)" yields "41" and then "42".
        /// </summary>
        private IEnumerable<string> GetSubStrings(string input, string start, string end)
        {
            var matches = Regex.Matches(input, Regex.Escape(start) + "(.*?)" + Regex.Escape(end));
            foreach (Match match in matches)
            {
                yield return match.Groups[1].Value;
            }
        }

        /// <summary>
        /// Gives the same result as (a &lt;&lt; 1) &amp; 0xFF: 0x88 becomes "10001000", then
        /// "00010000", which is 0x10.
        /// </summary>
        public byte CalculateShiftLeft(byte a)
        {
            // Gets the binary representation of the byte value.
            string data = IpReader.GetBinaryStringFromByte(a);

            // Shifts the binary value 1 place left, insert a zero here so all bits are shifted.
            data = data.Substring(1) + "0";

            return IpReader.GetByteFromHex(data);
        }

        /// <summary>
        /// Accented letters take their table entry, and other characters become their code in
        /// uppercase hex of at least two digits. An empty message returns null, which concatenates
        /// as empty text in PutLine.
        /// </summary>
        private static string GetHexFromString(string mensagem)
        {
            string msgEscape = null;
            foreach (char c in mensagem.ToCharArray())
            {
                if (IpReader.CaracteresAcentuados.ContainsKey(c.ToString()))
                {
                    msgEscape += IpReader.CaracteresAcentuados[c.ToString()];
                    continue;
                }

                msgEscape += string.Format("{0:X2}", Convert.ToInt32(c));
            }

            return msgEscape;
        }

        /// <summary>
        /// Pairs are parsed with the invariant culture. An odd length is rejected before any
        /// parsing, and a non-hex pair throws FormatException.
        /// </summary>
        public static byte[] GetByteArrayFromHex(string hexString)
        {
            if (hexString.Length % 2 != 0)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, 
                    "The binary key cannot have an odd number of digits: {0}", hexString));
            }

            var returnBytes = new byte[hexString.Length / 2];
            for (var index = 0; index < returnBytes.Length; index++)
            {
                var byteValue = hexString.Substring(index * 2, 2);
                returnBytes[index] = byte.Parse(
                    byteValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }

            return returnBytes;
        }

        private static string GetHexFromByte(byte valor)
        {
            return valor.ToString("x").ToUpper();
        }

        /// <summary>
        /// Treats the input as binary digits, splits it into groups of 8, converts each group base
        /// 2 and returns only the first byte.
        /// </summary>
        private static byte GetByteFromHex(string hex)
        {
            return hex.Select((c, i) => new { Char = c, Index = i }).GroupBy(x => x.Index / 8).Select(
                g => g.Aggregate(string.Empty, (s, i) => s + i.Char)).Select(s => Convert.ToByte(s, 2)).ToArray()[0];
        }

        /// <summary>
        /// A length that is not a multiple of 8 makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        public static string GetStringFromBinaryString(string data)
        {
            var encList = new List<byte>();
            for (var i = 0; i < data.Length; i += 8)
            {
                encList.Add(Convert.ToByte(data.Substring(i, 8), 2));
            }

            return Encoding.ASCII.GetString(encList.ToArray());
        }

        /// <summary>
        /// Return a binary string from a byte value.
        /// </summary>
        /// <param name="b">
        /// The input byte value
        /// </param>
        /// <returns>
        /// A string representing the binary value without # prefix.
        /// </returns>
        public static string GetBinaryStringFromByte(byte b)
        {
            var builder = new StringBuilder(8);
            var bits = new[] { 0, 0, 0, 0, 0, 0, 0, 0 };

            for (var i = 0; i < bits.Length; i++)
            {
                // Bit i lands at index 7 - i, so the most significant bit comes first: 5 gives
                // "00000101".
                bits[(bits.Length - 1) - i] = (b & (Convert.ToInt32(Math.Pow(2, i)))) == 0 ? 0 : 1;
            }

            foreach (var n in bits)
            {
                builder.Append(n);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Connects with 16-byte buffers only when Status is false; a live connection is reused
        /// after the reader's buffered data is discarded.
        /// </summary>
        public void Open()
        {
            if (!this.Status)
            {
                this._tcpClient = new TcpClient(this.Config.Ip, this.Config.Porta) { SendBufferSize = 16, ReceiveBufferSize = 16 };
                this._s = this._tcpClient.GetStream();
                this._sr = new StreamReader(this._s);
                return;
            }

            this._sr.DiscardBufferedData();
        }


        public void Close()
        {
            lock (this)
            {
                if (this._sr != null)
                {
                    try
                    {
                        this._sr.Close();
                        this._sr = null;
                    }
                    catch
                    {
                    }
                }

                if (this._tcpClient == null)
                {
                    return;
                }

                // The reference is cleared even when Connected is false, so Status then reads
                // false and the next Open reconnects.
                if (this._tcpClient.Connected)
                {
                    this._tcpClient.Close();
                }

                this._tcpClient = null;
            }
        }


        #region Public

        public override void init()
        {
        }

        #region Static

        /// <summary>
        /// Runs once before IpReader is first used, so the table is filled before GetHexFromString
        /// reads it.
        /// </summary>
        static IpReader()
        {
            CaracteresAcentuados = new Dictionary<string, string>();
            CaracteresAcentuados.Add("ç", "81");
            CaracteresAcentuados.Add("á", "8E");
            CaracteresAcentuados.Add("à", "8D");
            CaracteresAcentuados.Add("â", "8F");
            CaracteresAcentuados.Add("ã", "90");
            CaracteresAcentuados.Add("é", "91");
            CaracteresAcentuados.Add("ê", "92");
            CaracteresAcentuados.Add("í", "93");
            CaracteresAcentuados.Add("ó", "94");
            CaracteresAcentuados.Add("ô", "95");
            CaracteresAcentuados.Add("õ", "96");
            CaracteresAcentuados.Add("ú", "97");
            CaracteresAcentuados.Add("ñ", "99");
            CaracteresAcentuados.Add("Ç", "80");
            CaracteresAcentuados.Add("Á", "83");
            CaracteresAcentuados.Add("À", "82");
            CaracteresAcentuados.Add("Â", "84");
            CaracteresAcentuados.Add("Ã", "85");
            CaracteresAcentuados.Add("É", "86");
            CaracteresAcentuados.Add("Ê", "87");
            CaracteresAcentuados.Add("Í", "88");
            CaracteresAcentuados.Add("Ó", "89");
            CaracteresAcentuados.Add("Ô", "8A");
            CaracteresAcentuados.Add("Õ", "8B");
            CaracteresAcentuados.Add("Ú", "8C");
            CaracteresAcentuados.Add("Ñ", "98");
        }
        #endregion

        public string GetInstanceName()
        {
            return this.DeviceName;
        }

        public void SetInstanceName(string name)
        {
            this.DeviceName = name;
        }

        #endregion

        #endregion

    }
}
