// Stand-in: the Digitaq Webserver 2 relay board (022): GET /{relay}{1|0}:{pin} switches a relay,
// GET /st:{pin} answers the relays and inputs as JSON; a wrong pin gets 404.
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace Devices
{
    public class DigitaqWebserver : HttpDevice
    {
        private readonly string pin;

        /// <summary>Relays 1..8 (index 0 unused): 1 on, 0 off.</summary>
        public readonly int[] Relays = new int[9];

        /// <summary>Inputs e0..e3.</summary>
        public readonly int[] Inputs = new int[4];

        public DigitaqWebserver(int port, string pin) : base(port)
        {
            this.pin = pin;
        }

        /// <summary>args: port [pin=000]</summary>
        public static IDisposable Start(string[] args)
        {
            return new DigitaqWebserver(int.Parse(args[0]), args.Length > 1 ? args[1] : "000");
        }

        protected override void Handle(HttpListenerContext context)
        {
            var path = context.Request.RawUrl;
            var rele = Regex.Match(path, @"^/([1-8])([01]):(\w+)$");
            if (path == "/st:" + pin)
                Reply(context, "{\"status\":[{" + string.Join(",", Enumerable.Range(1, 8).Select(r => "\"r" + r + "\":" + Relays[r])
                    .Concat(Enumerable.Range(0, 4).Select(e => "\"e" + e + "\":" + Inputs[e]))) + "}]}", "application/json");
            else if (rele.Success && rele.Groups[3].Value == pin)
            {
                lock (Relays) Relays[int.Parse(rele.Groups[1].Value)] = int.Parse(rele.Groups[2].Value);
                Reply(context, "OK", "text/plain");
            }
            else
                Reply(context, "Not Found", "text/plain", 404);
        }
    }
}
