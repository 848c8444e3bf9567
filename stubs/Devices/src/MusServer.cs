// Stand-in for the MUS licence server (the licence calls of LicenceHelper). It never grants a licence:
// every call is answered with the <erro> reply that LicenceHelper parses, naming the action refused.
using System;
using System.Collections.Generic;
using System.Net;

namespace Devices
{
    public class MusServer : HttpDevice
    {
        /// <summary>The calls received, "action?query", in order.</summary>
        public readonly List<string> Calls = new List<string>();

        /// <summary>Base address to put in licc.info's UrlMus.</summary>
        public string Url { get { return "http://127.0.0.1:" + Port + "/mus/rest/MUSExternal/"; } }

        public MusServer(int port) : base(port) { }

        /// <summary>args: port</summary>
        public static IDisposable Start(string[] args)
        {
            return new MusServer(int.Parse(args[0]));
        }

        protected override void Handle(HttpListenerContext context)
        {
            var action = context.Request.Url.AbsolutePath.Substring(context.Request.Url.AbsolutePath.LastIndexOf('/') + 1);
            lock (Calls) Calls.Add(action + context.Request.Url.Query);
            Reply(context, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><erro><status>ERROR</status><mensagem>Licença recusada: " +
                           action + "</mensagem></erro>", "application/xml; charset=utf-8");
        }
    }
}
