using System;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using Lorrara.EVDERIX.Lib;
using System.Linq;

namespace Lorrara.EVDERIX.PainelSpiderCRC16
{
    /// <summary>
    /// This class keeps one panel's configuration and holds a TCP connection only for the duration
    /// of a send.
    /// </summary>
    public class IpReader : IHRFDevice
    {
        private TcpClient _tcpClient;
        private StreamReader _sr;
        private NetworkStream _s;

        //Constantes do Frame Novo
        private const byte SOH = 0x01;
        private const byte STX = 0x02;
        private const byte ETX = 0x03;
        private const byte COMPUTADOR = 0x50;
        private const byte MSG = 0xAA;
        private const byte ID_ORIGDEST = 0x01;
        private const byte CMD = 0x82;

        public Config Config = new Config();

        /// <summary>
        /// Mapping from an accented character to the two hex digits of the panel's byte code. Each
        /// value must be exactly two hex digits, or GetByteArrayFromHex will reject or misparse the
        /// message.
        /// </summary>
        public static Dictionary<string, string> CaracteresAcentuados = new Dictionary<string, string>()
        {
            // hexadecimal	    char	        caracter Acentuado unicode
            {"ç", "81"},//	    ç=\x81 	        \xe7
            {"á", "8E"},//	    á=\x8e 	        \xe1
            {"à", "8D"},//	    à=\x8d 	        \xe0
            {"â", "8F"},//	    â=\x8f 	        \xe2
            {"ã", "90"},//	    ã=\x90 	        \xe3
            {"é", "91"},//	    é=\x91 	        \xe9
            {"ê", "92"},//	    ê=\x92 	        \xea
            {"í", "93"},//	    í=\x93 	        \xed
            {"ó", "94"},//	    ó=\x94 	        \xf3
            {"ô", "95"},//	    ô=\x95 	        \xf4
            {"õ", "96"},//	    õ=\x96 	        \xf5
            {"ú", "97"},//	    ú=\x97 	        \xfa
            {"ñ", "99"},//	    ñ=\x99 	        \xf1

            {"Ç", "80"},//	    Ç=\x80 	        \xc7
            {"Á", "83"},//	    Á=\x83 	        \xc1
            {"À", "82"},//	    À=\x82 	        \xc0
            {"Â", "84"},//	    Â=\x84 	        \xc2
            {"Ã", "85"},//	    Ã=\x85 	        \xc3
            {"É", "86"},//	    É=\x86 	        \xc9
            {"Ê", "87"},//	    Ê=\x87 	        \xca
            {"Í", "88"},//	    Í=\x88 	        \xcd
            {"Ó", "89"},//	    Ó=\x89 	        \xd3
            {"Ô", "8A"},//	    Ô=\x8a 	        \xd4
            {"Õ", "8B"},//	    Õ=\x8b 	        \xd5
            {"Ú", "8C"},//	    Ú=\x8c 	        \xda
            {"Ñ", "98"},//	    Ñ=\x98 	        \xd1
            // hexadecimal	    char	        caracter Acentuado unicode
        };
        public override void setConfig(byte[] data)
        {
            // An empty request keeps the current Config. Otherwise the whole object is replaced,
            // so fields absent from the data become null or 0.
            if (data.Length == 0)
                return; // sem dados de configuração 

            // Convert.ToInt32 throws on a non-numeric porta. A missing porta gives 0, because
            // Convert.ToInt32 on null returns 0. A missing Speed_Screen is defaulted to "0"
            // explicitly.
            Config = new Config()
            {
                Porta = Convert.ToInt32(XMLTools.extractStringParam(data, "porta")),
                Ip = XMLTools.extractStringParam(data, "ip"),
                Text_Size = XMLTools.extractStringParam(data, "Text_Size"),
                Fixed_Screen = XMLTools.extractStringParam(data, "Fixed_Screen"),
                Speed_Screen = Convert.ToInt32(!String.IsNullOrEmpty(XMLTools.extractStringParam(data, "Speed_Screen")) ? XMLTools.extractStringParam(data, "Speed_Screen"): "0")
            };
        }

        public override void done()
        {
            Close();
        }

        public override byte[] getConfig()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            result["device_id"] = this.DeviceName;
            result["ip"] = Config.Ip;
            result["porta"] = Config.Porta.ToString();
            result["Text_Size"] = Config.Text_Size;
            result["Fixed_Screen"]=Config.Fixed_Screen;
            result["Speed_Screen"] = Config.Speed_Screen.ToString();

            return XMLTools.createSuccessResponse(result, null);
        }
        /// <summary>
        /// retorna se o dispositivo está conectado ou não!
        /// </summary>
        public bool Status
        {
            get
            {
                return _tcpClient != null && _tcpClient.Connected;
            }
        }
        /// <summary>
        /// Envia linha para o módulo
        /// </summary>
        /// <param name="mensagem">string com a mensagem a ser enviada para o Dispaly</param>
        internal void PutLine(string mensagem)
        {
            // The lock serializes sends on this instance, since Open and Close swap the shared
            // stream fields.
            lock (Config)
            {
                Open();
                try
                {
                    // Convertendo a String Digitada em Hexa Decimal
                    byte[] data = GetByteArrayFromHex(GetHexFromString(mensagem));
                    // The frame is built once and resent unchanged on every retry.
                    byte[] frame = createFrameCrc(COMPUTADOR, ID_ORIGDEST, ID_ORIGDEST, MSG, ID_ORIGDEST, ID_ORIGDEST, CMD, ID_ORIGDEST, ID_ORIGDEST, data);

                    int tentativas = 0;
                    bool respondeu = false;
                    // At most three writes are made. Any reply byte other than SOH, a timeout or
                    // an IO error counts as a failed attempt, and the third failure is rethrown.
                    do{
                        try
                        {
                            tentativas++;
                            _s.Write(frame, 0, frame.Length);
                            _s.Flush();
                            // The timeout is set before the read so that a panel that stays silent
                            // fails the attempt after 500 ms.
                            _s.ReadTimeout = 500;
                            var retorno = _s.ReadByte();
                            if (retorno != SOH)
                            {
                                throw new Exception("falha na tentativa de enviar mensagem!");
                            }
                            respondeu = true;

                        }
                        catch
                        {
                            if (tentativas >= 3)
                                throw;
                        }
                    } while (!respondeu);
                    
                }
                finally
                {
                    // The connection is closed even after a successful send, so each message uses
                    // a new connection.
                    Close();
                }
            }
        }

        /// <summary>
        /// Cria o pacote de comunicação
        /// Não existe campo RESV no cabeçalho do pacote
        /// </summary>
        /// <param name="sourceClass">Computador</param>
        /// <param name="sourceGroup">1</param>
        /// <param name="sourceId">1</param>
        /// <param name="destClass">Painel Indoor</param>
        /// <param name="destGroup">1</param>
        /// <param name="destID">1</param>
        /// <param name="command">0x82 - Envia uma string para ser exibida no painel</param>
        /// <param name="currFrame">1</param>
        /// <param name="totFrames">1</param>
        /// <param name="data">Hex da Mensagem</param>
        /// <returns></returns>
        public byte[] createFrameCrc(byte sourceClass, byte sourceGroup, byte sourceId, byte destClass, byte destGroup, byte destID, byte command, byte currFrame, byte totFrames, byte[] data)
        {
            List<byte> frameData = new List<byte>();
            // Data longer than 65535 bytes would wrap in this cast, leaving the length field out
            // of step with the data actually sent.
            ushort lenData = (ushort)data.Length;
            ushort Checksum = 0;  // A soma de controle é 2 bytes 


            frameData.Add(SOH);  // SOH é 1 byte 	 
            frameData.Add(STX); // STX é 1 byte 

            frameData.Add(sourceClass); // Enviado por um microcontrolador Atmega128 que pertence ‘classe do painel'
            frameData.Add(sourceGroup); // Grupo do painel é 1 para um único painel 
            frameData.Add(sourceId);	// Pode ser usado para nos mais altos sistemas do computador para se referir tipo painel específico

            frameData.Add(destClass);	// destino ‘classe do painel' 
            frameData.Add(destGroup);
            frameData.Add(destID);

            frameData.Add(command);
            frameData.Add(currFrame); // Isto é para a implementação futura para quebrar uma mensagem em várias estruturas.
            frameData.Add(totFrames); //  Isto é para a implementação futura para quebrar uma mensagem em várias estruturas

            // The length is sent big-endian. For example, 300 bytes gives 0x01 then 0x2C.
            frameData.Add((byte)(lenData >> 8));  // Tamanho do campo de dados em bytes - MSB
            frameData.Add((byte)(lenData));       // Tamanho do campo de dados em bytes - LSB

            frameData.AddRange(data);   // Adiciono a mensagem

            frameData.Add(ETX);  // ETX é 1 byte
            // The CRC covers SOH through ETX, so it must be computed after ETX is added and before
            // the checksum bytes are appended.
            Checksum = calcCRC(frameData.ToArray());
            // The checksum is big-endian, the high byte first.
            frameData.Add((byte)(Checksum >> 8));      // MSB da Checksum
            frameData.Add((byte)(Checksum));        // LSB da Checksum

            return frameData.ToArray();
        }
        /// <summary>
        /// recebe o frame e calcula o crc16 
        /// </summary>
        /// <param name="frame">frame completo, do SOH até o ETX</param>
        /// <returns>ushort com o CRC calculado </returns>
        public ushort calcCRC(byte[] frame)
        {
            ushort CRC = 0xffff;
            ushort flag;
            ushort temp;
            ushort frameLength;
            ushort posicao = 0;

            for (frameLength = (ushort)frame.Length; frameLength > 0; frameLength--)
            {
                flag = 0x8;

                // Multiplying by 256 places the byte in the high half of the register before the
                // eight shift steps.
                temp = (ushort)(frame[posicao] * 256);
                CRC = (ushort)(CRC ^ temp);

                for (; flag != 0; flag--)
                {
                    ushort i;
                    // The bit that is about to be shifted out is tested first, and the polynomial
                    // is applied only when that bit was 1.
                    if (CRC > 0x7fff) { i = 1; }
                    else { i = 0; }
                    CRC = (ushort)(CRC * 2);
                    if (i > 0) { CRC = (ushort)(CRC ^ 0x1021); }
                }
                posicao++;

            }
            return CRC;
        }
        /// <summary>
        /// Conver a String digitada para o indice Hexa-Decimal 
        /// </summary>
        /// <param name="mensagem">string a ser enviada</param>
        /// <returns>Retorna a sequencia convertida, os acento devem ser tratados separadamente</returns>
        private static string GetHexFromString(string mensagem)
        {
            var sArr = mensagem.ToCharArray();

            // An empty message leaves this null, and GetByteArrayFromHex would then throw on
            // hexString.Length. ActionSetMensagem rejects an empty message before this point.
            string _return = null;
            foreach (char c in sArr)
            {
                if (CaracteresAcentuados.ContainsKey(c.ToString()))
                { _return += CaracteresAcentuados[c.ToString()]; }
                else
                {
                    // Characters outside ASCII and not in the table become "3F", because the ASCII
                    // encoding substitutes a question mark. For example, 'A' becomes "41".
                    _return += BitConverter.ToString(Encoding.ASCII.GetBytes(c.ToString())).Replace("-", "");
                }
            }
            return _return;
        }

        /// <summary>
        /// retorna um array de bytes de uma string Hexa-Decimal
        /// </summary>
        /// <param name="hexString">valor Hexa-Decimal</param>
        /// <returns></returns>
        public byte[] GetByteArrayFromHex(string hexString)
        {
            if (hexString.Length % 2 != 0)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture,
                    "The binary key cannot have an odd number of digits: {0}", hexString));
            }

            byte[] data = new byte[hexString.Length / 2];
            for (int index = 0; index < data.Length; index++)
            {
                String byteValue = hexString.Substring(index * 2, 2);
                data[index] = byte.Parse(byteValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            // The display option bytes are prepended to the data, so the frame's length field also
            // counts these bytes.
            byte[] inicio = LoadInitialByteParams();

            if (inicio.Length > 0)
            {
                var final = new byte[inicio.Length + data.Length];
                for (int i = 0; i < inicio.Length; i++)
                {
                    final[i] = inicio[i];
                }
                for (int i = 0; i < data.Length; i++)
                {
                    final[i + inicio.Length] = data[i];
                }
                data = final;
            }

            return data;
        }
        /// <summary>
        /// Carrega os Paremetros de Abertura baseados no Parâmetro 
        /// </summary>
        /// <returns></returns>
        private byte[] LoadInitialByteParams()
        {
            List<byte> SpeedScreenParam = new List<byte>();

            // Each option is a pair starting with 0xAA. Speed adds a third byte, for example speed
            // 2 gives AA 40 08. Options whose converted value is 0 are left out entirely.
            if (SpeedScreenCoverter(Config.Speed_Screen) != 0)
            {
                SpeedScreenParam.Add(0xAA);
                SpeedScreenParam.Add(0x40);
                SpeedScreenParam.Add(SpeedScreenCoverter(Config.Speed_Screen));
            }

            if (!String.IsNullOrEmpty(Config.Fixed_Screen) && Config.Fixed_Screen == "1")
            {
                SpeedScreenParam.Add(0xAA);
                SpeedScreenParam.Add(0x04);
            }

            if (!string.IsNullOrEmpty(Config.Text_Size) && TextSizeCoverter(Config.Text_Size) != 0)
            {
                SpeedScreenParam.Add(0xAA);
                SpeedScreenParam.Add(TextSizeCoverter(Config.Text_Size));
            }

            return SpeedScreenParam.ToArray();
        }
        /// <summary>
        /// retorna em hexa o byte
        /// </summary>
        /// <param name="valor">byte </param>
        /// <returns></returns>
        private static string GetHexFromByte(byte valor)
        {
            return valor.ToString("x").ToUpper();
        }
        /// <summary>
        /// retorna o byte que contem o valor Hexa-Decimal
        /// </summary>
        /// <param name="hex">string Hexa-Decimal </param>
        /// <returns>o byte que corresponde ao HEXA-DECIMAL</returns>
        private static byte GetByteFromHex(string hex)
        {
            // This reads only the first 8 characters as a binary number. A string shorter than 8
            // characters makes Substring throw.
            return Enumerable.Range(0, int.MaxValue / 8)
                    .Select(i => i * 8)
                    .TakeWhile(i => i < hex.Length)
                    .Select(i => hex.Substring(i, 8))
                    .Select(s => Convert.ToByte(s, 2)).ToArray()[0];
        }
        /// <summary>
        /// retorna uma string ASCII binária do byte
        /// </summary>
        /// <param name="data">Sequencia de caracteres</param>
        /// <returns></returns>
        public static string GetStringFromBinaryString(string data)
        {
            List<byte> byteList = new List<byte>();

            // The input length must be a multiple of 8, otherwise the last Substring throws.
            for (int i = 0; i < data.Length; i += 8)
            {
                byteList.Add(Convert.ToByte(data.Substring(i, 8), 2));
            }
            return Encoding.ASCII.GetString(byteList.ToArray());
        }
        public byte SpeedScreenCoverter(int speed)
        {
            // Values outside 1 to 4 map to 0, which LoadInitialByteParams treats as no speed
            // option.
            switch (speed)
            {
                case 0:
                    return 0x00;     // - Indexação Normal ou 1 
                case 1: // Rápido
                    return 0x10;     // - indexação  ( 1 A 2 ) 
                case 2:// Médio
                    return 0x08;     // - indexação ( 1 A 3 ) 
                case 3: // Lento
                    return 0x06;     // - indexação ( 1 A 4 ) 
                case 4: // Realmente lento
                    return 0x04;     // - indexação ( 1 A 5 ) 
                default:
                    return 0x00;
            }
        }
        public byte TextSizeCoverter(string size)
        {
            // Matching is case-insensitive. An unknown size returns 0, and no size prefix is sent
            // in that case.
            switch (size.ToLower())
            {
                case "4x7":
                    return 0x10;
                case "5x7":
                    return 0x11;
                case "6x7":
                    return 0x12;
                case "5x16":
                    return 0x13;
                case "8x16":
                    return 0x14;
                case "10x16":
                    return 0x15;
                case "12x16":
                    return 0x16;
                case "14x16":
                    return 0x17;

                default:
                    return 0x00; // padrão 5 x 16
            }
        }
        public static string GetBinaryStringFromByte(byte b)
        {
            StringBuilder sb = new StringBuilder(8);
            // The bits are stored MSB first. For example, 5 gives "00000101".
            int[] bits = new int[8];

            for (int i = 0; i < bits.Length; i++)
                bits[bits.Length - 1 - i] = (b & (1 << i)) == 0 ? 0 : 1;

            foreach (int i in bits)
                sb.Append(i);

            return sb.ToString();
        }


        /// <summary>
        /// Abre a comunicação com o módulo 
        /// </summary>
        public void Open()
        {
            // The connection is reused only while the client reports itself connected. Otherwise a
            // new client is created from the current Config.
            if (!Status)
            {
                // The constructor connects synchronously and throws if the panel is unreachable.
                // That exception propagates before PutLine's try block, so Close is not called for
                // it.
                _tcpClient = new TcpClient(Config.Ip, Config.Porta);
                _tcpClient.SendBufferSize = 16;
                _tcpClient.ReceiveBufferSize = 16;
                _s = _tcpClient.GetStream();
                _sr = new StreamReader(_s);
            }
            else
            {
                _sr.DiscardBufferedData();
            }
        }
        /// <summary>
        /// Fecha a comunicação com o módulo. 
        /// </summary>
        public void Close()
        {
            // This locks on the instance, not on Config, so it does not contend with the lock
            // taken in PutLine.
            lock (this)
            {

                if (_sr != null)
                {
                    try
                    {
                        _sr.Close();
                        _sr = null;
                    }
                    catch
                    {
                    }
                }
                if (_tcpClient != null)
                {
                    // The client is dropped even when it is not connected. A closed _sr has
                    // already closed the underlying stream.
                    if (_tcpClient.Connected)
                    {
                        _tcpClient.Close();
                    }
                    _tcpClient = null;
                }
            }
        }

        public override void init()
        {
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
