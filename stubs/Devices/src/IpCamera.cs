// Stand-in: an IP camera (005 Sony SNC, 015 generic, 017 IPVT) serving the snapshot it is given at one path,
// with no authentication, HTTP Basic or HTTP Digest (qop=auth).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Devices
{
    /// <summary>
    /// Serves Image as image/jpeg at the configured path only, and answers 404 elsewhere. When a
    /// user is set, a request must first pass Basic or Digest (MD5, qop auth, realm "camera"); a
    /// failed check sends a 401 with a challenge. Each image served adds its auth kind and user to
    /// Served. Each Digest challenge adds a fresh nonce to a set that is never cleared, and nc is
    /// not checked for reuse.
    /// </summary>
    public class IpCamera : HttpDevice
    {
        private readonly string path, user, password;
        private readonly bool digest;
        private readonly HashSet<string> nonces = new HashSet<string>();

        /// <summary>The image served on the next snapshot.</summary>
        public byte[] Image { get; set; }

        /// <summary>One entry per image served: "none", "Basic user" or "Digest user".</summary>
        public readonly List<string> Served = new List<string>();

        /// <summary>user null: no authentication; digest false: Basic.</summary>
        public IpCamera(int port, byte[] image, string path, string user = null, string password = null, bool digest = false) : base(port)
        {
            Image = image;
            this.path = path;
            this.user = user;
            this.password = password;
            this.digest = digest;
        }

        /// <summary>args: port imagefile [path=/snapshot.cgi] [user password [basic|digest]]</summary>
        public static IDisposable Start(string[] args)
        {
            return new IpCamera(int.Parse(args[0]), File.ReadAllBytes(args[1]), args.Length > 2 ? args[2] : "/snapshot.cgi",
                args.Length > 3 ? args[3] : null, args.Length > 4 ? args[4] : "", args.Length > 5 && args[5] == "digest");
        }

        protected override void Handle(HttpListenerContext context)
        {
            if (context.Request.Url.AbsolutePath != path)
            {
                Reply(context, "Not Found", "text/plain", 404);
                return;
            }
            if (user != null && !(digest ? CheckDigest(context) : CheckBasic(context, user, password)))
                return;
            lock (Served) Served.Add(user == null ? "none" : (digest ? "Digest " : "Basic ") + user);
            Reply(context, Image, "image/jpeg");
        }

        private bool CheckDigest(HttpListenerContext context)
        {
            var header = context.Request.Headers["Authorization"] ?? "";
            if (header.StartsWith("Digest "))
            {
                var f = Regex.Matches(header.Substring(7), "(\\w+)=(?:\"([^\"]*)\"|([^,\\s]*))").Cast<Match>()
                    .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value);
                string nonce, uri, response, nc, cnonce;
                f.TryGetValue("nonce", out nonce);
                f.TryGetValue("uri", out uri);
                f.TryGetValue("response", out response);
                f.TryGetValue("nc", out nc);
                f.TryGetValue("cnonce", out cnonce);
                var ha1 = Md5(user + ":camera:" + password);
                var ha2 = Md5(context.Request.HttpMethod + ":" + uri);
                bool known;
                lock (nonces) known = nonce != null && nonces.Contains(nonce);
                if (known && f.ContainsKey("username") && f["username"] == user && response == Md5(ha1 + ":" + nonce + ":" + nc + ":" + cnonce + ":auth:" + ha2))
                    return true;
            }
            var fresh = Guid.NewGuid().ToString("N");
            lock (nonces) nonces.Add(fresh);
            context.Response.AddHeader("WWW-Authenticate", "Digest realm=\"camera\", nonce=\"" + fresh + "\", qop=\"auth\", algorithm=MD5");
            Reply(context, "Unauthorized", "text/plain", 401);
            return false;
        }

        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }
    }
}
