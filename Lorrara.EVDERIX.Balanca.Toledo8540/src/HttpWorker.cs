/*
 * Reads the weight by downloading the MostraPeso.shtm page from the configured IP and scraping the
 * stability state and weight value out of the HTML into a dictionary. setConfig takes the IP from
 * an ip parameter in the request XML, and getConfig reports it back with the device name.
 */
using Lorrara.EVDERIX.Lib;

using System;
using System.Collections.Generic;
using System.Net;

namespace Lorrara.EVDERIX.Balanca.Toledo8540
{
    public class HttpWorker : IHRFDevice
    {
        public Config Config = new Config();

        public void CapturaPeso(IDictionary<string, string> dictionary)
        {
            WebClient cliente = new WebClient();

            string url = @"http://" + Config.Ip + @"/MostraPeso.shtm";
            string pagina = cliente.DownloadString(url);

            string estado, peso;

            // A match at index 0 is treated as not found, so it falls back to an unstable zero.
            int i = pagina.IndexOf(@"Peso Atual (", StringComparison.Ordinal);
            if (i > 0)
            {
                string nova_temp = pagina.Substring(i);

                // Stability is the trimmed text between the first parentheses after the marker, so
                // "Peso Atual ( Estavel )" gives "Estavel".
                estado = nova_temp.Substring(nova_temp.IndexOf(@"(", StringComparison.Ordinal) + 1,
                                     nova_temp.IndexOf(@")", StringComparison.Ordinal) - nova_temp.IndexOf(@"(", StringComparison.Ordinal) - 1).Trim();

                int j = nova_temp.IndexOf("<p align=\"center\"><font size=\"7\" color=\"#000000\" face=\"Arial\"><b>",
                                          StringComparison.Ordinal) + "<p align=\"center\"><font size=\"7\" color=\"#000000\" face=\"Arial\"><b>".Length;
                // The weight runs from the end of the bold font tag to the first kg, so "<b> 12.5
                // kg" gives "12.5".
                peso = nova_temp.Substring(j, nova_temp.IndexOf(@"kg", StringComparison.Ordinal) - j).Trim();
            }
            else
            {
                estado = "INSTAVEL";
                peso = "0";
            }

            // Any state other than ESTAVEL, ignoring case, is reported as unstable.
            dictionary["estado"] = estado.ToUpper() == "ESTAVEL" ? "Estável" : "Instável";

            dictionary["peso"] = Convert.ToString(peso);
        }

        public override void setConfig(byte[] data)
        {
            // Empty request data leaves the current IP unchanged.
            if (data.Length == 0)
            {
                return;
            }

            Config.Ip = XMLTools.extractStringParam(data, "ip");
        }

        public override byte[] getConfig()
        {
            IDictionary<string, string> prop = new Dictionary<string, string>();

            prop["device_id"] = DeviceName;
            prop["ip"] = Config.Ip;

            return XMLTools.createSuccessResponse(prop);
        }
    }
}
