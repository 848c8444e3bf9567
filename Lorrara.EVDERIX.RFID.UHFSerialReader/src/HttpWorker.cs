/*
 * Drives a UHF RFID reader on a serial port through RfidApi. setConfig supplies the port name.
 * GetTag opens that port once at 9600 baud, polls the tags in range, and reports the last EPC as
 * hex. The _isConnect flag lets later reads reuse the open port. getConfig echoes the port and
 * device name back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using RfidApiLib;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.RFID.UHFSerialReader
{
    public class HttpWorker : IHRFDevice
    {
        readonly RfidApi _api = new RfidApi();
        public Config Config = new Config();
        /// <summary>
        /// This flag is set only after a successful open and is never cleared, so Connect opens the
        /// port just once per object.
        /// </summary>
        private bool _isConnect;

        public void SetTag(IDictionary<string, string> parameters)
        {
        }

        public void GetTag(IDictionary<string, string> parameters)
        {
            Connect();
            Thread.Sleep(250);
            parameters.Add("placa_cavalo", GetUltimaTag());
        }

        private string GetUltimaTag()
        {
            //init buffer
            _api.ClearIdBuf();

            //polling a tag in the antenna range 
            byte tagCount = 0;
            // The buffer has room for up to 100 tags of 12 EPC bytes each, and each row becomes
            // one hex string.
            byte[,] bufTemp = new byte[100, 12];
            byte flag = 0;
            _api.EpcMultiTagIdentify(ref bufTemp, ref tagCount, ref flag);

            //parse epc
            List<string> lastDevices = new List<string>();
            if (tagCount > 0)
            {
                for (int i = 0; i < tagCount; i++)
                {
                    var tempList = "";
                    var ccList = "";
                    for (int j = 0; j < 12; j++)
                    {
                        // Each byte gives two uppercase hex digits, so 12 bytes make 24
                        // characters; for example, 0x0A followed by 0xFF gives 0AFF.
                        tempList = $"{bufTemp[i, j]:X2}";
                        ccList += tempList;
                    }

                    lastDevices.Add(ccList);
                }
            }

            var tag = string.Empty;

            // Only the last tag identified is returned, and with no tags in range the result is an
            // empty string.
            if (lastDevices.Count > 0)
                tag = lastDevices[lastDevices.Count - 1];
            
            return tag;
        }

        public void GetPropriedades(IDictionary<string, string> parameters)
        {
            parameters.Clear();
            parameters.Add("leitura", null);
            parameters.Add("timeout", null);
            parameters.Add("reset", "0");
        }

        /// <summary>
        /// An empty request keeps the previous settings; otherwise a new Config holding only the
        /// porta value replaces the old one.
        /// </summary>
        public override void setConfig(byte[] data)
        {
            if (data.Length != 0)
            {
                this.Config = new Config
                {
                    Porta = XMLTools.extractStringParam(data, "porta"),
                };
            }
        }

        public override byte[] getConfig()
        {
            var parameters = new Dictionary<string, string>
            {
                {"device_id", DeviceName},
                {"porta", this.Config.Porta}
            };

            return XMLTools.createSuccessResponse(parameters);
        }

        void Connect()
        {
            if (_isConnect)
                return;

            _api.BaudRate = 9600;
            // A nonzero result means the open failed, and the flag stays false so the next call
            // tries again.
            if (_api.OpenCommPort(this.Config.Porta) != 0)
            {
                _isConnect = false;
                throw new Exception("Open Comm Port Failed!");
            }

            _isConnect = true;
        }

        public static string HexToString(string hex)
        {
            return Encoding.UTF8.GetString(FromHex(hex));
        }

        public static byte[] FromHex(string hex)
        {
            hex = hex.Replace(" ", "");
            // Spaces are stripped first, and an odd trailing digit is dropped because Length / 2
            // rounds down; for example, "41 4" gives the single byte 0x41.
            byte[] raw = new byte[hex.Length / 2];
            for (int i = 0; i < raw.Length; i++)
            {
                raw[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return raw;
        }

    }

    public class Config
    {
        public string Porta { get; set; }
    }
}
