// Stand-in: the PIC40-B CLP as 027 ClpPic40B talks to it (raw TCP, commands end in 'a', no line ends). SM<n><s>a
// switches output n (1..6) and gets no answer; SLa answers "SL" + outputs 1..6, SEa answers "SE" + inputs 1..8,
// each '1' (on) or '0'. The inputs are given at start; ReplyDelay makes it answer late.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace Devices
{
    public class Pic40Clp : TcpDevice
    {
        public readonly bool[] Outputs = new bool[6];
        public readonly bool[] Inputs = new bool[8];

        /// <summary>SM commands received, in order.</summary>
        public readonly List<string> Commands = new List<string>();

        /// <summary>Milliseconds before each answer.</summary>
        public int ReplyDelay;

        /// <summary>inputs: '1'/'0' per input 1..8.</summary>
        public Pic40Clp(int port, string inputs) : base(port)
        {
            for (int i = 0; i < inputs.Length && i < 8; i++) Inputs[i] = inputs[i] == '1';
        }

        /// <summary>args: port [inputs as 8 chars of 1/0]</summary>
        public static IDisposable Start(string[] args)
        {
            return new Pic40Clp(int.Parse(args[0]), args.Length > 1 ? args[1] : "");
        }

        private static string Bits(bool[] bits) { return new string(bits.Select(b => b ? '1' : '0').ToArray()); }

        protected override void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            var command = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                command.Append((char)b);
                if (b != 'a') continue;
                var text = command.ToString();
                command.Clear();
                string reply = null;
                lock (Commands)
                {
                    if (text == "SLa") reply = "SL" + Bits(Outputs);
                    else if (text == "SEa") reply = "SE" + Bits(Inputs);
                    else if (text.Length == 5 && text.StartsWith("SM") && text[2] >= '1' && text[2] <= '6')
                    {
                        Commands.Add(text);
                        Outputs[text[2] - '1'] = text[3] == '1';
                    }
                }
                if (reply != null)
                {
                    System.Threading.Thread.Sleep(ReplyDelay);
                    var bytes = Encoding.ASCII.GetBytes(reply);
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
        }
    }
}
