/*
 * Base for the tag-reader devices. lerRFID makes sure the shared controller is initialized and
 * logged in, asks the subclass for a tag and reports it; on failure it logs the controller out and
 * rethrows. ConvertToAccessCtl maps a configured flow letter to the SDK event type that stored
 * tags are keyed by.
 */
using System;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.IntelbrasCT3000
{
    public abstract class RFIDImpl : IHRFDevice, ICT3000
    {
        #region PRIVATE VARIABLES

        protected ModbusIPIntelbrasCT3000 ModbusIP;

        #endregion


        public abstract EventInfo LerTag();

        public string GetDeviceName()
        {
            return GetType().Name;
        }

        public void SetModbus(ModbusIPIntelbrasCT3000 modBusIp)
        {
            ModbusIP = modBusIp;
        }

        [EVDERIXCommand]
        [EVDERIXCmdResponseParams("tag_presente", "tag", "result")]
        [EVDERIXCmdRequestParams]
        public Dictionary<string, string> lerRFID()
        {
            try
            {
                ModbusIP.Inicializa();
                ModbusIP.Login();
                Dictionary<string, string> parametros = new Dictionary<string, string>();
                EventInfo info = LerTag();
                // A null means no tag arrived within the polling window, and the command then
                // returns an empty dictionary with no result key.
                if (info != null)
                {
                    parametros.Add("result", "OK");
                    parametros.Add("tag_presente", "S");
                    parametros.Add("tag", info.card_no.TrimStart('0'));
                }

                return parametros;
            }
            catch (Exception)
            {
                ModbusIP.Logout();
                throw;
            }
        }

        protected NetSDKCS.EM_ACCESS_CTL_EVENT_TYPE ConvertToAccessCtl(string fluxo)
        {
            if (string.IsNullOrEmpty(fluxo))
                return NetSDKCS.EM_ACCESS_CTL_EVENT_TYPE.UNKNOWN;

            // Upper-casing lets "e" and "s" match too; null, empty or any other value gives
            // UNKNOWN.
            fluxo = fluxo.ToUpper();

            switch (fluxo)
            {
                case "E":
                    return NetSDKCS.EM_ACCESS_CTL_EVENT_TYPE.ENTRY;
                case "S":
                    return NetSDKCS.EM_ACCESS_CTL_EVENT_TYPE.EXIT;
                default:
                    return NetSDKCS.EM_ACCESS_CTL_EVENT_TYPE.UNKNOWN;
            }
        }
    }
}
