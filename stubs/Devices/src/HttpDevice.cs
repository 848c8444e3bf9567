// Stand-in base: an HTTP device listening on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Devices
{
    public abstract class HttpDevice : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        /// <summary>Every request line received, "METHOD /path?query", in order.</summary>
        public readonly List<string> Requests = new List<string>();

        public int Port { get; private set; }

        protected HttpDevice(int port)
        {
            Port = port;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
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
                    lock (Requests) Requests.Add(context.Request.HttpMethod + " " + context.Request.RawUrl);
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    try { context.Response.StatusCode = 500; } catch { }
                }
                finally
                {
                    try { context.Response.Close(); } catch { }
                }
            }
        }

        protected abstract void Handle(HttpListenerContext context);

        protected static void Reply(HttpListenerContext context, string body, string contentType = "text/html", int status = 200)
        {
            Reply(context, Encoding.UTF8.GetBytes(body), contentType, status);
        }

        protected static void Reply(HttpListenerContext context, byte[] body, string contentType, int status = 200)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>True when the request carries these Basic credentials; otherwise answers 401 with a challenge.</summary>
        protected static bool CheckBasic(HttpListenerContext context, string user, string password)
        {
            var header = context.Request.Headers["Authorization"];
            if (header != null && header.StartsWith("Basic ") &&
                Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))) == user + ":" + password)
                return true;
            context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"device\"");
            Reply(context, "Unauthorized", "text/plain", 401);
            return false;
        }

        protected static string ReadBody(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        public virtual void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch { }
        }
    }
}
