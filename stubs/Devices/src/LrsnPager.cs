// Stand-in: the LRSN paging server that 038 PagerLRSN talks to (XML lines over TCP): greeting, login, page requests.
// It knows the pagers given at start and keeps every page it sent; an unknown pager gets EINVAL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace Devices
{
    public class LrsnPager : TcpDevice
    {
        private readonly string user, password;
        private readonly List<string> pagers;

        /// <summary>Pages sent, as "pager message".</summary>
        public readonly List<string> Pages = new List<string>();

        /// <summary>Every line received, in order.</summary>
        public readonly List<string> Received = new List<string>();

        /// <summary>An empty user means the server asks for no login.</summary>
        public LrsnPager(int port, string user, string password, params string[] pagers) : base(port)
        {
            this.user = user;
            this.password = password;
            this.pagers = new List<string>(pagers);
        }

        /// <summary>args: port user password pagerId...</summary>
        public static IDisposable Start(string[] args)
        {
            return new LrsnPager(int.Parse(args[0]), args[1], args[2], args.Skip(3).ToArray());
        }

        protected override void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            Send(stream, string.Format("<LRSN services=\"NetPage\" device=\"stand-in\" hwver=\"1\" swver=\"1\" login=\"{0}\"/>", user == "" ? "none" : "passwd"));
            var login = Read(reader, "Login");
            if (login == null)
                return;
            var ok = user == "" || (login.GetAttribute("user") == user && login.GetAttribute("passwd") == password);
            Send(stream, string.Format("<LoginAck ret=\"{0}\" services=\"NetPage\"/>", ok ? 0 : 1));
            XmlElement page;
            while (ok && (page = Read(reader, "PageRequest")) != null)
            {
                var id = page.GetAttribute("id");
                var pager = page.GetAttribute("pager");
                if (pager != "2;" + id || !pagers.Contains(id))
                {
                    Send(stream, Status(id, 6));
                    continue;
                }
                Send(stream, Status(id, 9));
                Thread.Sleep(200);
                lock (Pages) Pages.Add(id + " " + page.GetAttribute("message"));
                Console.WriteLine(id + " " + page.GetAttribute("message"));
                Send(stream, Status(id, 0));
            }
        }

        private static string Status(string id, int ret)
        {
            return string.Format("<PageRequestStatus id=\"{0}\" ret=\"{1}\"/>", System.Security.SecurityElement.Escape(id), ret);
        }

        private XmlElement Read(StreamReader reader, string name)
        {
            var line = reader.ReadLine();
            if (line == null)
                return null;
            lock (Received) Received.Add(line);
            var doc = new XmlDocument();
            doc.LoadXml(line);
            if (doc.DocumentElement.Name != name)
                throw new InvalidDataException("expected " + name + ": " + line);
            return doc.DocumentElement;
        }

        /// <summary>One line per write, as the server sends each status on its own.</summary>
        private static void Send(NetworkStream stream, string line)
        {
            var bytes = Encoding.ASCII.GetBytes(line + "\n");
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }
    }
}
