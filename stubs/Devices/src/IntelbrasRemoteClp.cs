// Stand-in: the Intelbras Remote I/O controller with its MIP1000 readers as 025 ClpIntelbrasRemote talks to it
// (TCP, CR LF lines "cmd|tam:N|k:v|", tam = the line's length with CR LF). It checks login, reports its inputs,
// pulses relays (a relay wired to a gate flips that gate's inputs) and, once events are enabled, sends the tag
// reads it was given as unsolicited event lines, one every 1.5 s.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Devices
{
    public class IntelbrasRemoteClp : TcpDevice
    {
        private readonly string user, password;

        public readonly bool[] Inputs = new bool[8];

        /// <summary>Relay → inputs (1-based) it flips.</summary>
        public readonly Dictionary<int, int[]> Gates = new Dictionary<int, int[]>();

        /// <summary>Tag reads still to be sent: (MIP1000 id, tag).</summary>
        public readonly Queue<int[]> Tags = new Queue<int[]>();

        /// <summary>Relays pulsed, in order.</summary>
        public readonly List<int> Relays = new List<int>();

        public IntelbrasRemoteClp(int port, string user, string password) : base(port)
        {
            this.user = user;
            this.password = password;
        }

        /// <summary>args: port user password [inputs as 1/0 chars] [mip:tag ...]</summary>
        public static IDisposable Start(string[] args)
        {
            var clp = new IntelbrasRemoteClp(int.Parse(args[0]), args[1], args[2]);
            for (int i = 0; args.Length > 3 && i < args[3].Length && i < 8; i++) clp.Inputs[i] = args[3][i] == '1';
            foreach (var tag in args.Skip(4)) clp.Tags.Enqueue(Array.ConvertAll(tag.Split(':'), int.Parse));
            return clp;
        }

        private static string Hex(int value) { return string.Concat(BitConverter.GetBytes(value).Select(b => b.ToString("X2"))); }

        protected override void Serve(TcpClient client)
        {
            var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
            var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
            bool logged = false, events = false;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                var fields = line.Split('|').Where(f => f.Contains(':')).ToDictionary(f => f.Split(':')[0], f => f.Substring(f.IndexOf(':') + 1));
                var command = line.Split('|')[0];
                var erro = !fields.ContainsKey("tam") || fields["tam"] != (line.Length + 2).ToString() ? 2 : 0;
                lock (Relays)
                {
                    if (command == "login")
                    {
                        if (erro == 0) erro = fields["usuario"] != user ? 3 : fields["sen"] != password ? 4 : 0;
                        logged = erro == 0;
                        writer.WriteLine("resp_login|erro:" + erro + "|ver:1.0|");
                    }
                    else if (!logged) writer.WriteLine("resp_" + command + "|erro:1|");
                    else if (command == "st_sensor")
                        writer.WriteLine("resp_st_sensor|tam:80" + string.Concat(Inputs.Select((on, i) => "|s" + (i + 1) + ":" + (on ? 1 : 0) + ",0")) + "|");
                    else if (command == "acionar_rele")
                    {
                        int relay;
                        if (erro == 0) erro = int.TryParse(fields["rele"], out relay) && relay >= 1 && relay <= 8 ? 0 : 3;
                        if (erro == 0)
                        {
                            relay = int.Parse(fields["rele"]);
                            Relays.Add(relay);
                            if (Gates.ContainsKey(relay)) foreach (var input in Gates[relay]) Inputs[input - 1] = !Inputs[input - 1];
                        }
                        writer.WriteLine("resp_acionar_rele|erro:" + erro + "|");
                    }
                    else if (command == "hab_desab_eventos_prot_sca")
                    {
                        events = erro == 0 && fields["usuario"] == "1";
                        writer.WriteLine("resp_hab_desab_eventos_prot_sca|erro:" + erro + "|usuario:" + (events ? 1 : 0) + "|dispositivo:0|mip:0|");
                    }
                    else writer.WriteLine("resp_" + command + "|erro:1|");
                }
                if (events) new Thread(() => SendTags(writer)) { IsBackground = true }.Start();
            }
        }

        private void SendTags(StreamWriter writer)
        {
            for (int id = 1; ; id++)
            {
                Thread.Sleep(1500);
                lock (Relays)
                {
                    if (Tags.Count == 0) return;
                    var tag = Tags.Peek();
                    var block = "0000000000" + "0A" + new string('0', 32) + Hex(id) + Hex(1) + Hex(tag[0]) + Hex(tag[1]) + "01" + "00" + new string('0', 16);
                    // A client that has gone ends this sender; the tag waits for the next connection.
                    try { writer.WriteLine("evento_prot_sca|tam:" + (block.Length + 55) + "|usuario:" + block + "|data:" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "|"); }
                    catch { return; }
                    Tags.Dequeue();
                }
            }
        }
    }
}
