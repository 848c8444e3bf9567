// Stand-in: the SS 3540 QR-code access reader (044): keeps the QR codes the module sends to
// /cgi-bin/recordUpdater.cgi (HTTP Basic), and builds the access event it posts when a code is read.
using System;
using System.Collections.Generic;
using System.Net;

namespace Devices
{
    public class Ss3540 : HttpDevice
    {
        private readonly string user, password;

        /// <summary>QR codes stored in the reader: key → "ValidFrom=..&ValidTo=..&UseTime=.." as received.</summary>
        public readonly Dictionary<string, string> QrCodes = new Dictionary<string, string>();

        public Ss3540(int port, string user, string password) : base(port)
        {
            this.user = user;
            this.password = password;
        }

        /// <summary>
        /// args: port user password [eventUrl]. With eventUrl, each line read on stdin is a QR code shown
        /// to the reader, and its access event is posted there.
        /// </summary>
        public static IDisposable Start(string[] args)
        {
            var reader = new Ss3540(int.Parse(args[0]), args[1], args[2]);
            if (args.Length > 3)
                new System.Threading.Thread(() =>
                {
                    string key;
                    while ((key = Console.ReadLine()) != null)
                        using (var client = new WebClient())
                        {
                            client.Headers[HttpRequestHeader.ContentType] = "application/json";
                            Console.WriteLine(client.UploadString(args[3], reader.Read(key.Trim())));
                        }
                }) { IsBackground = true }.Start();
            return reader;
        }

        /// <summary>The access event the reader posts when the QR code is read now.</summary>
        public string Read(string key)
        {
            bool known;
            lock (QrCodes) known = QrCodes.ContainsKey(key);
            return "{\"Code\":\"AccessControl\",\"Data\":{\"CardNo\":\"" + key + "\",\"UTC\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() +
                   ",\"Status\":" + (known ? 1 : 0) + "}}";
        }

        protected override void Handle(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            if (context.Request.Url.AbsolutePath != "/cgi-bin/recordUpdater.cgi" || query["name"] != "AccessQRCode" || query["QRCode"] == null)
                Reply(context, "Error", "text/plain", 400);
            else if (CheckBasic(context, user, password))
            {
                lock (QrCodes)
                {
                    if (query["action"] == "insert")
                        QrCodes[query["QRCode"]] = "ValidFrom=" + query["ValidFrom"] + "&ValidTo=" + query["ValidTo"] + "&UseTime=" + query["UseTime"];
                    else if (query["action"] != "remove" || !QrCodes.Remove(query["QRCode"]))
                    {
                        Reply(context, "Error", "text/plain", 400);
                        return;
                    }
                }
                Reply(context, "OK", "text/plain");
            }
        }
    }
}
