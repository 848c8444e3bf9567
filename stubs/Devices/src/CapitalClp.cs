// Stand-in: the Capital CLP as 002 ClpCapital talks to it (raw TCP, CR LF lines). "#RLE" + byte sets the output
// byte, "#ERL" answers it as "#ERL" + 3 decimal digits, "#OPT" answers the inputs given at start as "#OPT" + 3 digits + "000".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Devices
{
    public class CapitalClp : TcpDevice
    {
        public int Outputs { get; set; }
        public int Inputs { get; set; }

        /// <summary>Output bytes set, in order.</summary>
        public readonly List<int> Sets = new List<int>();

        public CapitalClp(int port, int inputs) : base(port) { Inputs = inputs; }

        /// <summary>args: port [inputs]</summary>
        public static IDisposable Start(string[] args)
        {
            return new CapitalClp(int.Parse(args[0]), args.Length > 1 ? int.Parse(args[1]) : 0);
        }

        protected override void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            var line = new MemoryStream();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                if (b != '\n') { line.WriteByte((byte)b); continue; }
                var command = line.ToArray();
                line.SetLength(0);
                var text = Encoding.ASCII.GetString(command).TrimEnd('\r');
                string reply;
                if (text.StartsWith("#RLE") && command.Length > 5)
                {
                    lock (Sets) { Outputs = command[4]; Sets.Add(Outputs); }
                    reply = "#RLE" + Outputs.ToString("D3");
                }
                else if (text == "#ERL") reply = "#ERL" + Outputs.ToString("D3");
                else if (text == "#OPT") reply = "#OPT" + Inputs.ToString("D3") + "000";
                else reply = "#ERR";
                var bytes = Encoding.ASCII.GetBytes(reply + "\r\n");
                stream.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
