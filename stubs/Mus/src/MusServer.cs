// Stand-in for the MUS licence server (Lorrara Update Server's licence calls). It never grants a licence:
// every call is answered with the <erro> reply that LicenceHelper parses, naming the action refused.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;

namespace Mus
{
    public class MusServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        /// <summary>The calls received, "action?query", in order.</summary>
        public readonly List<string> Calls = new List<string>();

        /// <summary>Base address to put in licc.info's UrlMus.</summary>
        public string Url { get; private set; }

        public MusServer(int port)
        {
            Url = "http://127.0.0.1:" + port + "/mus/rest/MUSExternal/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch { return; }
                try
                {
                    var action = context.Request.Url.AbsolutePath.Substring(context.Request.Url.AbsolutePath.LastIndexOf('/') + 1);
                    lock (Calls) Calls.Add(action + context.Request.Url.Query);
                    var body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?><erro><status>ERROR</status><mensagem>Licença recusada: " +
                                                      action + "</mensagem></erro>");
                    context.Response.ContentType = "application/xml; charset=utf-8";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception ex)
                {
                    // A caller that gave up before the answer: the next one is still served.
                    Console.Error.WriteLine("MUS: " + ex.Message);
                }
            }
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch { }
        }

        public static void Main(string[] args)
        {
            using (var server = new MusServer(args.Length > 0 ? int.Parse(args[0]) : 8095))
            {
                Console.WriteLine("MUS stand-in: " + server.Url);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
