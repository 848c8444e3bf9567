/*
 * Drives a Saturno panel over TCP. Parameters for text, size, colour and traffic light become a
 * hex string of framed commands, which is converted to bytes and written to the socket. Each send
 * opens the connection from the current Config, makes up to three write attempts and closes the
 * connection in a finally block. init must run before any call that reads _resources, and
 * SaturnoResources supplies the font, colour and arrow codes and the metrics used to stack lines.
 */
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace Lorrara.EVDERIX.PainelSaturno
{
    public class IpReader : IHRFDevice
    {
        /// <summary>
        /// Null until Open connects and again after Close; Status reads it to decide whether Open
        /// must reconnect.
        /// </summary>
        private TcpClient _tcpClient;

        /// <summary>
        /// Host and port read by Open. setConfig replaces the whole instance, and the send methods
        /// lock on whichever instance is current.
        /// </summary>
        public Config Config = new Config();

        //Streamwriters e readers para ler e fechar
        private StreamReader _sr;

        private NetworkStream _s;

        /// <summary>
        /// These two codes equal the Valor of the 32px green and red arrows in SaturnoResources;
        /// PutLineSemaforo sends them with no size field.
        /// </summary>
        private const string SETA_32px_VERDE = "01";
        private const string SETA_32px_VERMELHO = "04";
        public const string SOH = "01";
        public const string STX = "02";
        public const string ETX = "03";
        public const string CMD = "30";
        public const string CMD_SEMAFORO = "31";
        public const byte INICIO_STX = 0x02;
        public const byte FIM_ETX = 0x03;
        public const string LIMPEZA = "024003";
        public const string OFFSETX = "0003";
        public const string OFFSETY = "002C";
        public const string OFFSETX_SEMAFORO = "0003";
        public const string OFFSETY_SEMAFORO = "0003";
        public const string REFRESH = "024103";
        /// <summary>
        /// FRGB sits where multiline frames carry the font Valor and the colour Valor, and it
        /// equals the default F28 code 1B followed by the BRANCO colour FFFFFF.
        /// </summary>
        public const string FRGB = "1BFFFFFF";
        private const byte COMANDO = 0x31;

        /// <summary>
        /// GetHexFromString looks up each char here as a one-char string and sends the listed
        /// two-digit code; any char not listed goes through ASCII encoding.
        /// </summary>
        public static Dictionary<string, string> CaracteresAcentuados = new Dictionary<string, string>
        {
            { "ç", "E7" },
            { "á", "E1" },
            { "à", "E0" },
            { "â", "E2" },
            { "ã", "E3" },
            { "é", "E9" },
            { "ê", "EA" },
            { "í", "ED" },
            { "ó", "F3" },
            { "ô", "F4" },
            { "õ", "F5" },
            { "ú", "FA" },
            { "ñ", "F1" },
            { "Ç", "C7" },
            { "Á", "C1" },
            { "À", "C0" },
            { "Â", "C2" },
            { "Ã", "C3" },
            { "É", "C9" },
            { "Ê", "CA" },
            { "Í", "CD" },
            { "Ó", "D3" },
            { "Ô", "D4" },
            { "Õ", "D5" },
            { "Ú", "DA" },
            { "Ñ", "D1" }
        };

        /// <summary>
        /// Empty data keeps the previous Config. Otherwise both fields are replaced, so a missing
        /// ip does not fall back to localhost, and a non-numeric porta makes Convert.ToInt32 throw
        /// FormatException.
        /// </summary>
        public override void setConfig(byte[] data)
        {
            if (data.Length == 0)
                return;

            Config = new Config
            {
                Porta = Convert.ToInt32(XMLTools.extractStringParam(data, "porta")),
                Ip = XMLTools.extractStringParam(data, "ip")
            };
        }

        public override void done()
        {
            Close();
        }

        public override byte[] getConfig()
        {
            Dictionary<string, string> parms = new Dictionary<string, string>();

            parms["device_id"] = DeviceName;
            parms["ip"] = Config.Ip;
            parms["porta"] = Config.Porta.ToString();

            return XMLTools.createSuccessResponse(parms, null);
        }

        /// <summary>
        /// True only when a client exists and reports Connected.
        /// </summary>
        public bool Status => _tcpClient != null && _tcpClient.Connected;

        /// <summary>
        /// Throws NullReferenceException if init has not created _resources.
        /// </summary>
        public List<ParmsAux> GetDeviceResources()
        {
            return _resources.GetXMLResources();
        }

        /// <summary>
        /// Builds either one default-styled line or the multiline frames and wraps them in LIMPEZA
        /// and REFRESH. It then writes them with retries and closes the connection in finally, even
        /// when every write fails.
        /// </summary>
        internal void PutLine(Dictionary<string, string> parms)
        {
            lock (Config)
            {
                Open();
                try
                {
                    string montaComandos = string.Empty;
                    // Any non-empty value other than mensagem selects the multiline path, so
                    // setting only corMensagem1 or statusSemaforo already takes it.
                    if (IsEnvioMultilinhas(parms))
                    {
                        montaComandos += $"{LIMPEZA}";
                        montaComandos += MontaComandoMultilinhas(parms);
                        montaComandos += $"{REFRESH}";
                    }
                    else
                    {
                        string mensagem = parms["mensagem"];
                        // The length is written as lowercase hex padded to two digits and is
                        // uppercased later. For example, "Oi" gives len 02 and mensagemHex 4F69.
                        // Lengths above 255 need three digits, which can make the total digit
                        // count odd.
                        string len = string.Format("{0:x}", mensagem.Length).PadLeft(2, '0');
                        string mensagemHex = GetHexFromString(mensagem);
                        montaComandos = $"{LIMPEZA}{STX}{CMD}{OFFSETX}{OFFSETY}{FRGB}{len}{mensagemHex}" +
                            $"{ETX}{REFRESH}";
                    }

                    Logger.Log("Texto enviado ao painel saturno: " + montaComandos.ToUpper(), EventLogEntryType.Information);
                    // An odd digit count makes GetByteArrayFromHex throw before anything is
                    // written.
                    var data = GetByteArrayFromHex(montaComandos.ToUpper());

                    // The first two failed writes are swallowed and retried at once; the third
                    // failure is rethrown to the caller.
                    int retries = 0;
                    bool success = false;
                    do
                    {
                        try
                        {
                            retries++;
                            _s.Write(data, 0, data.Length);
                            _s.Flush();
                            success = true;
                        }
                        catch
                        {
                            if (retries >= 3)
                                throw;
                        }
                    } while (!success);
                }
                finally
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Envia comando para controlar o semaforo do painel.
        /// Semáforo aberto = seta verde
        /// Semáforo fechado/indeterminado = seta vermelha
        /// </summary>
        /// <param name="mensagem"></param>
        public void PutLineSemaforo(string mensagem)
        {
            lock (Config)
            {
                Open();
                try
                {
                    // "Aberto" selects code 01, and any other value, null included, selects 04.
                    string montaComandos = $"{LIMPEZA}{STX}{CMD_SEMAFORO}{OFFSETX_SEMAFORO}{OFFSETY_SEMAFORO}{(mensagem == "Aberto" ? SETA_32px_VERDE : SETA_32px_VERMELHO)}{ETX}{REFRESH}";

                    Logger.Log("Texto enviado ao painel saturno (semaforo): " + montaComandos.ToUpper(), EventLogEntryType.Information);
                    var data = GetByteArrayFromHex(montaComandos.ToUpper());

                    int retries = 0;
                    bool success = false;
                    do
                    {
                        try
                        {
                            retries++;
                            _s.Write(data, 0, data.Length);
                            _s.Flush();
                            success = true;
                        }
                        catch
                        {
                            if (retries >= 3)
                                throw;
                        }
                    } while (!success);
                }
                finally
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Each char yields two hex digits. A char outside ASCII and absent from
        /// CaracteresAcentuados becomes 3F, because Encoding.ASCII replaces it with a question
        /// mark. An empty message returns null, which interpolation renders as nothing.
        /// </summary>
        private string GetHexFromString(string mensagem)
        {
            string hex = null;

            foreach (var letra in mensagem.ToCharArray())
            {
                if (CaracteresAcentuados.ContainsKey(letra.ToString()))
                    hex += CaracteresAcentuados[letra.ToString()];
                else
                    hex += BitConverter.ToString(Encoding.ASCII.GetBytes(letra.ToString())).Replace("-", "");
            }

            return hex;
        }

        /// <summary>
        /// Parses each pair of digits into one byte, so "4F69" becomes 0x4F, 0x69. A pair that is
        /// not hex makes byte.Parse throw FormatException.
        /// </summary>
        private byte[] GetByteArrayFromHex(string hexString)
        {
            if (hexString.Length % 2 != 0)
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The binary key cannot have an odd number of digits: {0}", hexString));

            byte[] HexAsBytes = new byte[hexString.Length / 2];
            for (int index = 0; index < HexAsBytes.Length; index++)
            {
                string byteValue = hexString.Substring(index * 2, 2);
                HexAsBytes[index] = byte.Parse(byteValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }

            return HexAsBytes;
        }

        /// <summary>
        /// When Status is false, reconnects with Config.Ip and Config.Porta. On an open connection
        /// it only discards data buffered in _sr.
        /// </summary>
        public void Open()
        {
            if (!Status)
            {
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
        /// Closing _sr also closes the NetworkStream beneath it. Errors from that step are
        /// swallowed, and the client is closed and cleared afterwards.
        /// </summary>
        public void Close()
        {
            lock (this)
            {
                if (_sr != null)
                    try
                    {
                        _sr.Close();
                        _sr = null;
                    }
                    catch { }

                if (_tcpClient == null)
                    return;

                if (_tcpClient.Connected)
                {
                    _tcpClient.Close();
                }

                _tcpClient = null;
            }
        }

        /// <summary>
        /// Must run before GetDeviceResources or a multiline PutLine, which both read _resources.
        /// </summary>
        public override void init()
        {
            _resources = new SaturnoResources();
        }

        private SaturnoResources _resources;

        public string GetInstanceName()
        {
            return DeviceName;
        }

        public void SetInstanceName(string name)
        {
            DeviceName = name;
        }

        private bool IsEnvioMultilinhas(Dictionary<string, string> parms)
        {
            return parms.Any(x => x.Key != "mensagem" && !string.IsNullOrEmpty(x.Value));
        }

        /// <summary>
        /// sumAscent starts at 2 and grows with each line that has text. With three F28 lines
        /// (Ascent 30, Descent 9) it becomes 33, 73 and 113, sent as 0021, 0049 and 0071. The arrow
        /// frame is appended last.
        /// </summary>
        private string MontaComandoMultilinhas(Dictionary<string, string> parms)
        {
            string mensagens = string.Empty;
            int sumAscent = 2;
            int lastDescent = 0;

            mensagens += MontaComandoMensagem(parms, "mensagem", "tamMensagem1", "corMensagem1", ref sumAscent, ref lastDescent);
            mensagens += MontaComandoMensagem(parms, "mensagem2", "tamMensagem2", "corMensagem2", ref sumAscent, ref lastDescent);
            mensagens += MontaComandoMensagem(parms, "mensagem3", "tamMensagem3", "corMensagem3", ref sumAscent, ref lastDescent);
            mensagens += MontaComandoSemaforo(parms);

            return mensagens;
        }

        /// <summary>
        /// Returns an empty string for a line without text, leaving both running totals unchanged.
        /// An empty or unknown size or colour falls back to F28 or BRANCO.
        /// </summary>
        private string MontaComandoMensagem(Dictionary<string, string> parms, string mensagemKey, string tamMensagemKey,
            string corMensagemKey, ref int sumAscent, ref int lastDescent)
        {
            string comandoLinha = string.Empty;
            if (!string.IsNullOrEmpty(parms[mensagemKey]))
            {
                var fonteDefaultResourse = _resources.GetResources().FirstOrDefault(x => x.ValorExib == "F28");
                var corDefaultResourse = _resources.GetResources().FirstOrDefault(x => x.ValorExib == "BRANCO");

                SaturnoResources fonteMensagem = GetResourceOrDefault(parms[tamMensagemKey], fonteDefaultResourse);
                SaturnoResources corMensagem = GetResourceOrDefault(parms[corMensagemKey], corDefaultResourse);

                string len = string.Format("{0:x}", parms[mensagemKey].Length).PadLeft(2, '0');
                string mensagemHex = GetHexFromString(parms[mensagemKey]);

                // The offset adds 1, this font's Ascent and the previous line's Descent;
                // lastDescent is then stored for the next line.
                sumAscent += 1 + fonteMensagem.Ascent + lastDescent;
                lastDescent = fonteMensagem.Descent;
                string ascent = sumAscent.ToString("x").PadLeft(4, '0');

                // Uses the single-line layout with 0000 in OFFSETX's place, the computed offset in
                // OFFSETY's place, and font Valor plus colour Valor in FRGB's place.
                comandoLinha = $"02300000{ascent}{fonteMensagem.Valor}{corMensagem.Valor}{len}" +
                    $"{mensagemHex}{ETX}";
            }

            return comandoLinha;
        }

        private string MontaComandoSemaforo(Dictionary<string, string> parms)
        {
            string comandoLinha = string.Empty;
            if (!string.IsNullOrEmpty(parms["statusSemaforo"]))
            {
                var semaforoVerdeDefaultResourse = _resources.GetResources().FirstOrDefault(x => x.ValorExib == "SETA 32px VERDE");
                var semaforoVermelhoDefaultResourse = _resources.GetResources().FirstOrDefault(x => x.ValorExib == "SETA 32px VERMELHO");

                if (parms["statusSemaforo"] == "Aberto")
                {
                    SaturnoResources tamanhoSemaforoVerde = GetResourceOrDefault(parms["tamSemaforo"], semaforoVerdeDefaultResourse);

                    // A red arrow name gives Valor 03 to 05, fails this check and falls back to
                    // the 32px green arrow (size 0020, code 01). SETA 48px VERDE passes and yields
                    // 0231005100300203.
                    if (tamanhoSemaforoVerde.Valor != "00" && tamanhoSemaforoVerde.Valor != "01" && tamanhoSemaforoVerde.Valor != "02")
                    {
                        tamanhoSemaforoVerde = semaforoVerdeDefaultResourse;
                    }

                    string tamanho = tamanhoSemaforoVerde.Ascent.ToString("x").PadLeft(4, '0');

                    comandoLinha = $"02310051{tamanho}{tamanhoSemaforoVerde.Valor}{ETX}";
                }
                else
                {
                    SaturnoResources tamanhoSemaforoVermelho = GetResourceOrDefault(parms["tamSemaforo"], semaforoVermelhoDefaultResourse);

                    // Mirrors the green branch with codes 03 to 05; a green name falls back to
                    // SETA 32px VERMELHO, giving size 0020 and code 04.
                    if (tamanhoSemaforoVermelho.Valor != "03" && tamanhoSemaforoVermelho.Valor != "04" && tamanhoSemaforoVermelho.Valor != "05")
                    {
                        tamanhoSemaforoVermelho = semaforoVermelhoDefaultResourse;
                    }

                    string tamanho = tamanhoSemaforoVermelho.Ascent.ToString("x").PadLeft(4, '0');

                    comandoLinha = $"02310051{tamanho}{tamanhoSemaforoVermelho.Valor}{ETX}";
                }
            }


            return comandoLinha;
        }

        /// <summary>
        /// Searches ValorExib across every resource type and returns the first match, or
        /// defaultResource when the name is empty or unknown.
        /// </summary>
        private SaturnoResources GetResourceOrDefault(string valorExib, SaturnoResources defaultResource)
        {
            return !string.IsNullOrEmpty(valorExib) && _resources.GetResources().Any(x => x.ValorExib == valorExib)
                ? _resources.GetResources().FirstOrDefault(x => x.ValorExib == valorExib)
                : defaultResource;
        }
    }

    /// <summary>
    /// Its defaults apply until setConfig replaces the instance.
    /// </summary>
    public class Config
    {
        #region Propriedades

        public string Ip { get; set; } = "localhost";
        public int Porta { get; set; } = 0x0835;

        #endregion Propriedades
    }
}
