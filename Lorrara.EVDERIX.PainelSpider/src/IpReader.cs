/*
 * Drives a display over TCP. It keeps the target address in Config, turns a text message into a
 * hex-built frame with a length field and a checksum byte, and writes that frame to the socket.
 * PutLine is the entry point for sending: it opens a connection through Open, writes the frame
 * with up to three attempts, and closes through Close afterwards. Characters listed in
 * CaracteresAcentuados go out as their mapped codes and all others as ASCII. setConfig and
 * getConfig move the ip and porta settings in and out of the library's XML payloads.
 */
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.IO;
using System.Globalization;
using static Lorrara.EVDERIX.Lib.XMLTools;

namespace Lorrara.EVDERIX.PainelSpider
{
    public class IpReader : IHRFDevice
    {
        /// <summary>
        /// setConfig replaces this object whole. PutLine locks on it, so sends made through the
        /// same Config instance run one at a time.
        /// </summary>
        public Config Config = new Config();
        private TcpClient _tcpClient;
        private StreamReader _sr;
        private NetworkStream _s;

		public const String SOH = "01";
        public const String STX = "02";
        public const String ETX = "03";
        public const String CMD = "82";
        public const String TLVFC = "00C9C8C19E04";

		/// <summary>
		/// Maps each listed accented character to the two-hex-digit code that GetHexFromString
		/// writes in its place.
		/// </summary>
		public static Dictionary<String, String> CaracteresAcentuados;
		static IpReader()
		{
			CaracteresAcentuados = new Dictionary<String, String>();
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
        /// <summary>
        /// An empty payload keeps the current settings. Otherwise both fields are replaced
        /// together, and a non-numeric porta makes Convert.ToInt32 throw before the assignment,
        /// which leaves the old Config in place.
        /// </summary>
        public override void setConfig(byte[] data)
        {
            if (data.Length != 0)
            {
                this.Config = new Config
                {
                    Porta = Convert.ToInt32(extractStringParam(data, "porta")),
                    Ip = extractStringParam(data, "ip")
                };
            }
        }

		public override void done()
		{
			Close();
		}

		public override void init()
        {

        }

        public override byte[] getConfig()
        {
            Dictionary<string, string> parametros = new Dictionary<string, string>();
            parametros["device_id"] = this.DeviceName;
            parametros["ip"] = this.Config.Ip;
            parametros["porta"] = this.Config.Porta.ToString();
            return createSuccessResponse(parametros);
        }

		/// <summary>
		/// True only while a client exists and reports itself connected. Open uses this to decide
		/// whether to reconnect.
		/// </summary>
		public Boolean Status
		{
			get { return _tcpClient != null && _tcpClient.Connected; }
		}

        internal void PutLine(string mensagem) {
			lock (this.Config)
			{
				// Open sits outside the try, so a failed connect throws without reaching Close.
				Open();
				try
				{
					// Counts the TLVFC bytes plus one byte per message character and writes the
					// total as lowercase hex padded to two digits. For "Oi", 12/2 + 2 = 8, which
					// gives "08".
					String quant_bytes = String.Format("{0:x}", (TLVFC.Length / 2) + mensagem.Length).PadLeft(2, '0');

					String mensagemCodificada = GetHexFromString(mensagem);


					// The checksum input starts with STX, which CalcularBcc skips, so the checksum
					// covers SOH through ETX. A one-digit result is padded to two.
					String bcc_calculado = CalcularBcc(STX + SOH + CMD + quant_bytes + TLVFC + mensagemCodificada + ETX).PadLeft(2, '0'); ;

					// The sent frame puts an extra SOH ahead of STX. ToUpper normalizes the
					// lowercase length digits before the hex is turned into bytes.
					byte[] msg = GetByteArrayFromHex((SOH + STX + SOH + CMD + quant_bytes + TLVFC + mensagemCodificada + ETX + bcc_calculado).ToUpper());

					int tentativas = 0;
					bool enviou = false;

					// A failed write is retried. The third failure rethrows, and the finally block
					// still closes the connection.
					do
					{
						try
						{
							tentativas++;
							_s.Write(msg, 0, msg.Length);
							_s.Flush();

							enviou = true;
						}
						catch
						{
							if (tentativas >= 3)
							{
								throw;
							}
						}
					} while (!enviou);
				}
				finally
				{
					Close();
				}
			}
            
        }

        /// <summary>
        /// Walks the hex string two digits at a time from the second byte onward. Each byte is
        /// XORed into the running value, which is then shifted left one bit with the top bit
        /// dropped. For bytes 01 82: 0^01=01, shifted to 02; then 02^82=80, shifted to 00, giving
        /// "0".
        /// </summary>
        private string CalcularBcc(String valor) {
        
			int soma = 0x00;

			for (int i = 2; i < valor.Length; i += 2)
			{
				int decimalValor = Int32.Parse(valor.Substring(i, 2), System.Globalization.NumberStyles.HexNumber);
				int xor = soma ^ decimalValor;
				soma = CalculateShiftLeft((Byte)xor);
					
			}
			    return GetHexFromByte((Byte)soma);

		}

        /// <summary>
        /// Equals (a &lt;&lt; 1) &amp; 0xFF: it drops the leading binary digit and appends a zero,
        /// so 0x81 becomes 0x02.
        /// </summary>
        public Byte CalculateShiftLeft(Byte a)
        {
            return
                GetByteFromHex(GetBinaryStringFromByte(a).Substring(1) + "0");
        }

        /// <summary>
        /// Builds the hex text one character at a time, and the accumulator starts null, so an
        /// empty message returns null. A character outside both the table and ASCII is encoded as
        /// '?' (3F) by Encoding.ASCII.
        /// </summary>
        private static String GetHexFromString(String mensagem)
        {
            String retorno = null;
            foreach (char c in mensagem.ToCharArray())
            {
				if (CaracteresAcentuados.ContainsKey(c.ToString()))
                {
                    retorno = retorno + CaracteresAcentuados[c.ToString()];
                }
                else
                {
					retorno = retorno + BitConverter.ToString(Encoding.ASCII.GetBytes(c.ToString())).Replace("-", "");
                }
            }
            return retorno;
        }

		/// <summary>
		/// Parses each pair of hex digits into a byte using the invariant culture. An odd-length
		/// string such as "0A1" throws ArgumentException.
		/// </summary>
		public static byte[] GetByteArrayFromHex(string hexString)
		{
			if (hexString.Length % 2 != 0)
			{
				throw new System.ArgumentException(System.String.Format(System.Globalization.CultureInfo.InvariantCulture, "The binary key cannot have an odd number of digits: {0}", hexString));
			}

			byte[] HexAsBytes = new byte[hexString.Length / 2];
			for (int index = 0; index < HexAsBytes.Length; index++)
			{
				string byteValue = hexString.Substring(index * 2, 2);
				HexAsBytes[index] = byte.Parse(byteValue, System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			}

			return HexAsBytes;
		}

		/// <summary>
		/// Returns uppercase hex without padding, so 0x0F yields "F" and callers must pad.
		/// </summary>
		static string GetHexFromByte(byte valor) { return valor.ToString("x").ToUpper(); }
        /// <summary>
        /// Reads the string as binary digits in groups of eight and returns the byte from the first
        /// group. Input shorter than eight digits makes Substring throw.
        /// </summary>
        static byte GetByteFromHex(string hex) { return Enumerable.Range(0, int.MaxValue).Select(i => i * 8).TakeWhile(i => i < hex.Length).Select(i => hex.Substring(i, 8)).Select(s => Convert.ToByte(s, 2)).ToArray()[0]; }

        /// <summary>
        /// Decodes each group of eight binary digits as one ASCII byte. A length that is not a
        /// multiple of eight makes Substring throw.
        /// </summary>
        public static string GetStringFromBinaryString(string data)
        {
            List<byte> byteList = new List<byte>();

            for (int i = 0; i < data.Length; i += 8)
            {
                byteList.Add(Convert.ToByte(data.Substring(i, 8), 2));
            }
            return Encoding.ASCII.GetString(byteList.ToArray());
        }

        /// <summary>
        /// Writes exactly eight digits with the most significant bit first, so 5 gives "00000101".
        /// </summary>
        public static string GetBinaryStringFromByte(byte b)
        {
            StringBuilder sb = new StringBuilder(8);
            int[] binary = new int[8];

            for (var bit = 0; bit < binary.Length; bit++)
            {
                binary[binary.Length - 1 - bit] = ((b & (1 << bit)) == 0 ? 0 : 1);
            }

            foreach (var i in binary)
            {
                sb.Append(i);
            }
            return sb.ToString();
        }

        /// <summary>
        /// A new client with 16-byte send and receive buffers is created only when Status is false.
        /// An already open connection keeps its stream and only drops any text buffered in the
        /// reader.
        /// </summary>
        public void Open()
        {
            if (!Status)
            {
				_tcpClient = new TcpClient(Config.Ip, Config.Porta) {
                    SendBufferSize = 16,
                    ReceiveBufferSize = 16
                };
    
                _s = _tcpClient.GetStream();
                _sr = new StreamReader(_s);
			} else {
                _sr.DiscardBufferedData();
            }
        }
        /// <summary>
        /// Closes the reader, then the client if it is still connected, and clears _tcpClient so
        /// that Status reads false and the next Open reconnects. Exceptions from closing the reader
        /// are swallowed.
        /// </summary>
        public void Close()
        {
            lock (this)
            {
                if (_sr != null)
                {
                    try
                    {
                        _sr.Close();
                        _sr = null;
                    }
                    catch { }
                }
                
                if (_tcpClient == null)
                {
                    return;
                }

                if (_tcpClient.Connected)
                {
                    _tcpClient.Close();
                }

                _tcpClient = null;
            }
        }

        public String GetInstanceName()
        {
            return this.DeviceName;
        }

        public void SetInstanceName(String name)
        {
            this.DeviceName = name;
        }

    }
}
