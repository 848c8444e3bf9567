/*
 * Wraps an RFID reader reached over TCP through the DLL standard protocol API. setConfig fills
 * Config with the IP and port taken from the request XML, and getConfig echoes them back. GetTag
 * opens the connection on demand, reopening it once it is older than one hour, then runs a
 * multi-tag inventory and returns the last tag read as hex. Config must be set before GetTag,
 * because Connect dials Config.Ip and Config.Porta. ModuleId supplies the fixed identity strings
 * that identify the module.
 */
using DLL;
using Lorrara.EVDERIX.Lib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace Lorrara.EVDERIX.RFID.MR6100
{
    public class HttpWorker : IHRFDevice
    {
        /// <summary>
        /// Variável de leitura do MR6100
        /// </summary>
        private DLL.RFID_StandardProtocol api = new DLL.RFID_StandardProtocol();
        /// <summary>
        /// Guarda os dados de conexão TCP
        /// </summary>
        private DLL.hComSocket comSocket;
        /// <summary>
        /// Guarda os dados da configuração do leitor
        /// </summary>
        public Config Config = new Config();
        /// <summary>
        /// Time the current connection was opened; MinValue means it was never opened, and together
        /// with _isConnect it drives the one-hour reuse rule in Connect.
        /// </summary>
        private DateTime _dataConectado = DateTime.MinValue;
        private bool _isConnect = false;

        /// <summary>
        /// Não funcional
        /// </summary>
        /// <param name="parameters"></param>
        public void SetTag(IDictionary<string, string> parameters)
        {

        }

        /// <summary>
        /// Recebe a última tag
        /// </summary>
        /// <param name="parameters"></param>
        public void GetTag(IDictionary<string, string> parameters)
        {
            Connect();
            // The 250 ms pause runs after every Connect call, including when an existing
            // connection is reused.
            Thread.Sleep(250);
            // Add throws if the dictionary already holds this key; an empty string is stored when
            // no tag was read.
            parameters.Add("placa_cavalo", GetUltimaTag());
        }

        private string GetUltimaTag()
        {
            // recCount receives the number of tags the inventory reports, and rec totals the tags
            // fetched so far.
            int recCount = 0;
            int rec = 0, len = 0;
            List<string> list = new List<string>();

            DLL.BufferData[] pTagData = new DLL.BufferData[256];
            // Each of the 256 slots gets its own 512-byte buffer before the DLL fills it.
            for (int i = 0; i < pTagData.Length; i++) { pTagData[i].Data = new byte[512]; }
            // A return of 0 means success; on any other value the list stays empty and the method
            // returns an empty string.
            if (0 == api.GEN2_MultiTagInventory(comSocket, ref recCount, (byte)0xff))
            {
                do
                {
                    // Each call fills entries from the start of pTagData. For example, with
                    // recCount 5, a first batch of 3 and a second of 2 give rec 3 and then 5,
                    // ending the loop; a failed call or len 0 also stops it.
                    if (0 == api.BufferM_GetTagData(comSocket, ref len, pTagData, 0xff))
                    {
                        if (len > 0)
                        {
                            for (int i = 0; i < len; i++)
                            {
                                // Only the first 12 bytes become 24 uppercase hex characters; any
                                // remaining bytes in the buffer are ignored.
                                string strHex = $"{pTagData[i].Data[0]:X2}" +
                                    $"{pTagData[i].Data[1]:X2}" +
                                    $"{pTagData[i].Data[2]:X2}" +
                                    $"{pTagData[i].Data[3]:X2}" +
                                    $"{pTagData[i].Data[4]:X2}" +
                                    $"{pTagData[i].Data[5]:X2}" +
                                    $"{pTagData[i].Data[6]:X2}" +
                                    $"{pTagData[i].Data[7]:X2}" +
                                    $"{pTagData[i].Data[8]:X2}" +
                                    $"{pTagData[i].Data[9]:X2}" +
                                    $"{pTagData[i].Data[10]:X2}" +
                                    $"{pTagData[i].Data[11]:X2}";
                                list.Add(strHex);
                            }
                        }
                        else
                            break;

                        rec += len;
                    }
                    else
                        break;
                }
                while (rec < recCount);
            }

            // Returns the last entry of the last batch, so earlier tags are discarded.
            return list.Count > 0 ? list[list.Count - 1] : string.Empty;
        }

        /// <summary>
        /// Recebe as propriedades que podem ser parametrizadas sobre o leitor
        /// </summary>
        /// <param name="parameters"></param>
        public void GetPropriedades(IDictionary<string, string> parameters)
        {
            // The dictionary is cleared first, so only these three names are returned; leitura and
            // timeout carry null values.
            parameters.Clear();
            parameters.Add("leitura", null);
            parameters.Add("timeout", null);
            parameters.Add("reset", "0");
        }

        /// <summary>
        /// Seta a configuração na variável Config
        /// </summary>
        /// <param name="data"></param>
        public override void setConfig(Byte[] data)
        {
            // Empty data leaves Config unchanged; otherwise IP and port are replaced together in a
            // new object.
            if (data.Length > 0)
            {
                Config = new Config()
                {
                    Ip = XMLTools.extractStringParam(data, "ip"),
                    Porta = XMLTools.extractIntParam(data, "porta")
                };
            }
        }

        /// <summary>
        /// Retorna as configurações atuais do dispositivo
        /// </summary>
        /// <returns></returns>
        public override byte[] getConfig()
        {
            // Before any setConfig, ip is null and porta is "0".
            return XMLTools.createSuccessResponse(
                    new Dictionary<string, string>()
                    {
                        { "device_id", DeviceName },
                        { "ip", Config.Ip },
                        { "porta", Config.Porta.ToString() },
                    },
                    null
                );
        }

        private void Connect()
        {
            // Example: a connection opened 30 minutes ago is reused and the method returns; one
            // opened 61 minutes ago is closed and dialed again.
            if(_isConnect == true)
            {
                if (_dataConectado != DateTime.MinValue)
                {
                    if (DateTime.Now.Subtract(_dataConectado) > TimeSpan.FromHours(1))
                    {
                        api.Socket_CloseSocket(comSocket.sockClient);
                        comSocket.sockClient = null;
                    }
                    else
                        return;
                }
                else
                    return;
            }

            comSocket.hCom = -1;
            // A non-zero result throws before the flags are updated, so _dataConectado keeps its
            // previous value.
            if (0 != api.Socket_ConnectSocket(ref comSocket.sockClient, Config.Ip, Config.Porta))
            {
                throw new Exception("Conexão não foi bem-sucedida.");
            }
            _isConnect = true;
            _dataConectado = DateTime.Now;
        }

        public static string HexToString(string hex)
        {
            // The hex is converted to bytes and decoded as UTF-8 text.
            return Encoding.UTF8.GetString(FromHex(hex));
        }

        /// <summary>
        /// Transforma um HEX em um vetor de byte[]
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        public static byte[] FromHex(string hex)
        {
            // Spaces are removed first; an odd trailing character is dropped, so "4F 4B" gives two
            // bytes, 0x4F and 0x4B. A non-hex pair makes Convert.ToByte throw.
            hex = hex.Replace(" ", "");
            byte[] raw = new byte[hex.Length / 2];
            for (int i = 0; i < raw.Length; i++)
            {
                raw[i] = System.Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return raw;
        }
    }

    /// <summary>
    /// Guarda a estrutura principal da configuração de conexão
    /// </summary>
    public class Config
    {
        /// <summary>
        /// IP da máquina
        /// </summary>
        public string Ip { get; set; }
        /// <summary>
        /// Porta da máquina
        /// </summary>
        public int Porta { get; set; }
    }

    /// <summary>
    /// Returns constant strings; GET_INFO reports them, and SET_CONFIG uses getId as the key when
    /// saving the configuration.
    /// </summary>
    public class ModuleId : Lorrara.EVDERIX.Lib.IModuleID
    {
        public string getId()
        {
            return "{35CF007E-F583-420F-B19F-910A1C7B2260}";
        }
        public string getNome()
        {
            return "Biblioteca de Comunicação com RFID MR6100";
        }
        public string getDeviceType()
        {
            return "RFID";
        }
    }
}
