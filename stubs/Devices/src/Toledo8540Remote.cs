// Stand-in: the Toledo 8540 remote scale terminal of 013. It holds the tickets of the weights given at start; each
// ENQ (0x05) is answered with the oldest ticket not yet acknowledged, as STX controle(6) cod_balanca(2)
// nr_ticket(6) autent(4) ddMMyyHHmm(10) peso(7) ETX, and an ACK (0x06 + controle) takes that ticket off the queue.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace Devices
{
    public class Toledo8540Remote : TcpDevice
    {
        private readonly Queue<string> pending = new Queue<string>();

        /// <summary>What the terminal received: "ENQ", or "ACK " + the controle echoed.</summary>
        public readonly List<string> Received = new List<string>();

        public Toledo8540Remote(int port, params long[] pesos) : base(port)
        {
            var date = DateTime.Now.ToString("ddMMyyHHmm");
            for (int i = 0; i < pesos.Length; i++)
            {
                var fields = string.Format("{0:D6}01{1:D6}", i + 1, 100 + i);
                var peso = pesos[i].ToString("D7");
                var autent = (fields + date + peso).Sum(c => c - '0') * 37 % 10000;
                pending.Enqueue("\x02" + fields + autent.ToString("D4") + date + peso + "\x03");
            }
        }

        /// <summary>args: port, weights of the tickets</summary>
        public static IDisposable Start(string[] args)
        {
            return new Toledo8540Remote(int.Parse(args[0]), args.Skip(1).Select(long.Parse).ToArray());
        }

        protected override void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                string reply = null;
                lock (pending)
                {
                    if (b == 5)
                    {
                        Received.Add("ENQ");
                        reply = pending.Count > 0 ? pending.Peek() : null;
                    }
                    else if (b == 6)
                    {
                        var controle = new byte[6];
                        for (int n = 0; n < 6; n += stream.Read(controle, n, 6 - n)) { }
                        var echoed = Encoding.ASCII.GetString(controle);
                        Received.Add("ACK " + echoed);
                        if (pending.Count > 0 && pending.Peek().Substring(1, 6) == echoed)
                            pending.Dequeue();
                    }
                }
                if (reply != null)
                {
                    var bytes = Encoding.ASCII.GetBytes(reply);
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
        }
    }
}
