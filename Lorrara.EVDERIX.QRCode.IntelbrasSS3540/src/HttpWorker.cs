/*
 * Holds the reader's connection settings, an in-memory table of QR codes, and the uses the reader
 * reports for them. SetQrCode creates or deletes a code, optionally pushing the change to the
 * reader's recordUpdater CGI first. CheckAccessControlEvent records a use when the reader posts an
 * access event for a known code, and GetQRCodeDateUsages returns those uses. Both collections are
 * read and changed only under the lock on qrCodes.
 */
using Lorrara.EVDERIX.Lib;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Lorrara.EVDERIX.QRCode.IntelbrasSS3540
{
    /// <summary>
    /// QR codes kept for one SS 3540 reader and the uses of them that the reader reports in its access events.
    /// </summary>
    public class HttpWorker : IHRFDevice
    {
        public Config Config = new Config();

        /// <summary>
        /// Maps each key to the whole parameter dictionary passed when it was created.
        /// </summary>
        private readonly Dictionary<string, IDictionary<string, string>> qrCodes = new Dictionary<string, IDictionary<string, string>>();
        /// <summary>
        /// Holds (key, UTC time) pairs in arrival order; one key can appear many times.
        /// </summary>
        private readonly List<KeyValuePair<string, DateTime>> usos = new List<KeyValuePair<string, DateTime>>();

        public override void setConfig(byte[] data)
        {
            // Empty data leaves the current settings unchanged.
            if (data.Length == 0) return;
            Config.Ip = XMLTools.extractStringParam(data, "ip");
            Config.Porta = XMLTools.extractIntParam(data, "porta");
            Config.Usuario = XMLTools.extractStringParam(data, "usuario");
            Config.Senha = XMLTools.extractStringParam(data, "senha");
        }

        public override byte[] getConfig()
        {
            IDictionary<string, string> retorno = new Dictionary<string, string>();
            retorno["device_id"] = DeviceName;
            retorno["ip"] = Config.Ip;
            retorno["porta"] = Convert.ToString(Config.Porta);
            retorno["usuario"] = Config.Usuario;
            retorno["senha"] = Config.Senha;
            return XMLTools.createSuccessResponse(retorno);
        }

        /// <summary>
        /// Access event posted by the reader: {"Code":"AccessControl","Data":{"CardNo":key,"UTC":seconds}}.
        /// A use of a known QR code is recorded with the event's time.
        /// </summary>
        public void CheckAccessControlEvent(string body)
        {
            var evento = JObject.Parse(body);
            if ((string)evento["Code"] != "AccessControl") return;
            var key = (string)evento["Data"]["CardNo"];
            lock (qrCodes)
            {
                // Only codes present in the table count; events for unknown or deleted codes are
                // dropped.
                if (key != null && qrCodes.ContainsKey(key))
                    usos.Add(new KeyValuePair<string, DateTime>(key, GetDateTimeFromMiliseconds((long)evento["Data"]["UTC"] * 1000)));
            }
        }

        public static DateTime GetDateTimeFromMiliseconds(long miliseconds)
        {
            // Milliseconds after the Unix epoch, returned as a UTC DateTime.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(miliseconds);
        }

        /// <summary>The uses of the key since start, as one result "usos" holding an &lt;uso&gt; (UTC time) per use.</summary>
        public List<ParmsAux> GetQRCodeDateUsages(string key, DateTime start)
        {
            lock (qrCodes)
            {
                // DateTime comparison uses ticks only and ignores start's Kind. The "Z" in the
                // format string is literal text.
                var datas = usos.Where(u => u.Key == key && u.Value >= start)
                    .Select(u => "<uso>" + u.Value.ToString("yyyy-MM-ddTHH:mm:ssZ") + "</uso>");
                // With no matching uses, the list still holds one entry whose valor is empty.
                return new List<ParmsAux> { new ParmsAux { chave = "usos", valor = string.Concat(datas) } };
            }
        }

        /// <summary>
        /// CREATE or DELETE a QR code (a new key when none is given); with syncronize True the reader gets it first.
        /// </summary>
        public IDictionary<string, string> SetQrCode(Dictionary<string, string> parametros)
        {
            string key;
            // Without a key, a new GUID in 32-hex-digit form (no dashes) is used and returned in
            // the response.
            if (!parametros.TryGetValue("key", out key)) key = Guid.NewGuid().ToString("N");
            // set_operation and syncronize must both be present; a missing one throws
            // KeyNotFoundException.
            var operacao = parametros["set_operation"].ToUpper();
            if (operacao != "CREATE" && operacao != "DELETE")
                throw new Exception("Operação inválida: " + parametros["set_operation"]);

            // The reader is updated before the local table. A refusal throws here and leaves the
            // table unchanged.
            if (parametros["syncronize"] == "True")
                Sincronizar(operacao, key, parametros);

            lock (qrCodes)
            {
                // CREATE on an existing key replaces its parameters and keeps the uses already
                // recorded.
                if (operacao == "CREATE")
                    qrCodes[key] = parametros;
                else
                {
                    qrCodes.Remove(key);
                    // Deleting also drops the key's uses, so later usage queries for it return
                    // nothing.
                    usos.RemoveAll(u => u.Key == key);
                }
            }
            return new Dictionary<string, string> { { "status", "OK" }, { "key", key } };
        }

        private void Sincronizar(string operacao, string key, Dictionary<string, string> parametros)
        {
            // With Porta 80 the host becomes Ip + ":80"; with Porta 0 or below no port is added.
            // The key is URL-escaped.
            var url = string.Format("http://{0}{1}/cgi-bin/recordUpdater.cgi?action={2}&name=AccessQRCode&QRCode={3}",
                Config.Ip, Config.Porta > 0 ? ":" + Config.Porta : "", operacao == "CREATE" ? "insert" : "remove", Uri.EscapeDataString(key));
            string valor;
            // On CREATE, validfrom, validto and qtdeduration are sent as ValidFrom, ValidTo and
            // UseTime when present. DELETE sends only the code.
            if (operacao == "CREATE")
                foreach (var campo in new[] { "validfrom:ValidFrom", "validto:ValidTo", "qtdeduration:UseTime" }.Select(c => c.Split(':')))
                    if (parametros.TryGetValue(campo[0], out valor))
                        url += "&" + campo[1] + "=" + Uri.EscapeDataString(valor);

            using (var client = new WebClient { Credentials = new NetworkCredential(Config.Usuario, Config.Senha) })
            {
                var resposta = client.DownloadString(url);
                // After trimming, any reply other than "OK" counts as a refusal.
                if (resposta.Trim() != "OK")
                    throw new Exception("Leitor recusou o QR Code " + key + ": " + resposta);
            }
        }
    }
}
