// Stand-in: the RFID reader behind a telnet port that 048 reads. On connect it asks for telnet options (DO SGA,
// WILL ECHO) and keeps the client's replies; while tags are in its field it sends each as a line "TAG\r\n" every
// 300 ms.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace Devices
{
    public class TelnetReader : TcpDevice
    {
        /// <summary>Tags in the field, sent in this order.</summary>
        public readonly List<string> Tags = new List<string>();

        /// <summary>Bytes the clients sent (their telnet option replies).</summary>
        public readonly List<byte> Received = new List<byte>();

        public TelnetReader(int port, params string[] tags) : base(port)
        {
            Tags.AddRange(tags);
        }

        /// <summary>args: port [tag...]</summary>
        public static IDisposable Start(string[] args)
        {
            return new TelnetReader(int.Parse(args[0]), args.Skip(1).ToArray());
        }

        protected override void Serve(TcpClient client)
        {
            var socket = client.Client;
            socket.Send(new byte[] { 255, 253, 3, 255, 251, 1 });
            var buffer = new byte[256];
            while (true)
            {
                if (socket.Poll(300000, SelectMode.SelectRead))
                {
                    var n = socket.Receive(buffer);
                    if (n == 0) return;
                    lock (Received) Received.AddRange(buffer.Take(n));
                }
                string lines;
                lock (Tags) lines = string.Concat(Tags.Select(t => t + "\r\n"));
                if (lines != "") socket.Send(Encoding.ASCII.GetBytes(lines));
            }
        }
    }
}
