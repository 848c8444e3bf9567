// Stand-in: the Almitec Sec-DS/DT display that 039 drives over UDP. It clears on 55 AA 04 00 01, shows the 32-byte
// text of 55 AA 05 20, and answers to the sender's address on its own port, as the module listens there. It listens
// on a loopback address other than 127.0.0.1 (127.0.0.2 by default), so that the module's listening socket on
// 127.0.0.1 and that port is a socket of its own, as with a display on another machine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Devices
{
    public class AlmitecDisplay : IDisposable
    {
        private static readonly byte[] Clear = { 0x55, 0xAA, 0x04, 0x00, 0x01 };
        private static readonly byte[] Message = { 0x55, 0xAA, 0x05, 0x20 };
        private readonly UdpClient udp = new UdpClient();

        public int Port { get; private set; }

        /// <summary>The text shown; empty after a clear.</summary>
        public string Text { get; private set; }

        /// <summary>Every datagram received, as hex.</summary>
        public readonly List<string> Received = new List<string>();

        public AlmitecDisplay(int port, string address = "127.0.0.2")
        {
            Port = port;
            udp.Client.Bind(new IPEndPoint(IPAddress.Parse(address), port));
            new Thread(Loop) { IsBackground = true }.Start();
        }

        /// <summary>args: port [loopback address]</summary>
        public static IDisposable Start(string[] args)
        {
            return args.Length > 1 ? new AlmitecDisplay(int.Parse(args[0]), args[1]) : new AlmitecDisplay(int.Parse(args[0]));
        }

        private void Loop()
        {
            while (true)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                byte[] data;
                try { data = udp.Receive(ref from); }
                catch { return; }
                lock (Received) Received.Add(BitConverter.ToString(data).Replace("-", ""));
                byte[] reply;
                if (data.SequenceEqual(Clear))
                {
                    Text = "";
                    reply = Clear.Take(4).ToArray();
                }
                else if (data.Length == 36 && data.Take(4).SequenceEqual(Message))
                {
                    var end = Array.IndexOf(data, (byte)0, 4);
                    Text = PanelText.Decode(data, 4, (end < 0 ? data.Length : end) - 4);
                    Console.WriteLine(Text);
                    reply = new byte[] { 0x55, 0xAA, 0x05, 0x00 };
                }
                else
                    reply = new byte[] { 0x55, 0xAA, data.Length > 2 ? data[2] : (byte)0, 0x01 };
                udp.Send(reply, reply.Length, new IPEndPoint(from.Address, Port));
            }
        }

        public void Dispose()
        {
            udp.Close();
        }
    }
}
