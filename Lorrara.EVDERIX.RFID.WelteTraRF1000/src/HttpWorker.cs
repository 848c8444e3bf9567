/*
 * Adapts an Ethernet RFID reader to the device interface: setConfig stores the IP and antenna
 * parsed from a request, getConfig reports them, and GetTag connects on demand, restarts reading,
 * waits briefly and reports the last tag captured for the configured antenna. The RFIDReader is
 * created on the first GetTag and kept in a field, so later calls reuse its connection and its
 * LastRead table.
 */
using Lorrara.EVDERIX.Lib;
using weltetra.reader.api;
using System.Collections.Generic;
using System.Threading;

namespace Lorrara.EVDERIX.RFID.WelteTraRF1000
{
    public class HttpWorker : IHRFDevice
    {
        public Config Config = new Config();

        private RFIDReader _reader = null;

        public void SetTag(IDictionary<string, string> parameters)
        {

        }

        public void GetTag(IDictionary<string, string> parameters)
        {
            Connect();
            IniciarLeitura();
            // Gives reader events a quarter second to update LastRead before it is read; a tag
            // arriving later is reported only on a later call.
            Thread.Sleep(250);

            parameters.Add("placa_cavalo", GetUltimaTag());
        }


        private string GetUltimaTag()
        {
         
            // Antena must equal the antenna text parsed from the payload exactly; with no match,
            // or before any read, null is returned and stored under placa_cavalo.
            if (_reader.LastRead.ContainsKey(this.Config.Antena))
            {
                return _reader.LastRead[this.Config.Antena];
            }

            return null;
        }

        private void IniciarLeitura()
        {
            _reader.Start();
        }

        public void GetPropriedades(IDictionary<string, string> parameters)
        {
            parameters.Clear();
            parameters.Add("leitura", null);
            parameters.Add("timeout", null);
            parameters.Add("reset", "0");
        }

        public override void setConfig(byte[] data)
        {
            // An empty request leaves the previous Config in place.
            if(data.Length != 0)
            {
                this.Config = new Config() { Ip = XMLTools.extractStringParam(data, "ip"), Antena = XMLTools.extractStringParam(data, "antena"), };
            }
        }

        public override byte[] getConfig()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["device_id"] = DeviceName;
            parameters["ip"] = this.Config.Ip;
            parameters["antena"] = this.Config.Antena;

            return XMLTools.createSuccessResponse(parameters);
        }

        private void Connect()
        {
            if(_reader == null)
            {
                 _reader = new RFIDReader(ConnectType.EthernetTCP,ModelType.UHF900_4);
            }
           

            // The IP from Config is applied only when the reader is not monitoring, so a changed
            // IP takes effect on the next reconnect.
            if (!_reader.IsConnected())
            {
                _reader.IP = this.Config.Ip;
                _reader.Connect();
                _reader.Start();
            }
        }


    }
}
