// Stand-in: the NSE IPnet 22/44 relay modem as 026 ClpNSEIPnet talks to it (TCP, 26-char requests
// <MTIPNET0{model}{op}{pin}00000{product}>, op 10 read, 11 output on, 12 output off). Every request is answered
// with the 25-char status <MTIPNET0{model}e...> whose 4th char after 'e' is '0' + the output bits (output n = bit n-1).
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace Devices
{
    public class NseIpnet : TcpDevice
    {
        private readonly string product;

        public int Outputs { get; set; }

        /// <summary>Requests received, in order.</summary>
        public readonly List<string> Requests = new List<string>();

        public NseIpnet(int port, string product) : base(port) { this.product = product; }

        /// <summary>args: port [product id]</summary>
        public static IDisposable Start(string[] args)
        {
            return new NseIpnet(int.Parse(args[0]), args.Length > 1 ? args[1] : "08625");
        }

        protected override void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            var buffer = new byte[26];
            while (true)
            {
                for (int read = 0, n; read < 26; read += n)
                    if ((n = stream.Read(buffer, read, 26 - read)) == 0) return;
                var request = Encoding.ASCII.GetString(buffer);
                var match = Regex.Match(request, "^<MTIPNET0(22|44)(1[012])(\\d\\d)00000(.{5})>$");
                if (!match.Success || match.Groups[4].Value != product) continue;
                int op = int.Parse(match.Groups[2].Value), bit = 1 << (int.Parse(match.Groups[3].Value) - 1);
                lock (Requests)
                {
                    Requests.Add(request);
                    if (op == 11) Outputs |= bit;
                    if (op == 12) Outputs &= ~bit;
                }
                var reply = Encoding.ASCII.GetBytes("<MTIPNET0" + match.Groups[1].Value + "e000" + (char)(0x30 | Outputs) + "00000000>");
                stream.Write(reply, 0, reply.Length);
            }
        }
    }
}
