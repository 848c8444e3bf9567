// Stand-in: the Comm5 I/O board as 021 ClpComm5 and 028 ClpDorlevoComm5 talk to it (TCP, CR LF lines, a greeting
// on connect). SET n / RESET n switch output n, QUERY answers "210 <inputs hex>", OUTPUTS "211 <outputs hex>".
// A gate wired to the board: a pulse (SET then RESET) on a given output flips the given inputs (open, closed).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Devices
{
    public class Comm5Clp : TcpDevice
    {
        public int Inputs { get; set; }
        public int Outputs { get; private set; }

        /// <summary>Pulse output → inputs it flips.</summary>
        public readonly Dictionary<int, int[]> Gates = new Dictionary<int, int[]>();

        /// <summary>SET and RESET commands received, in order.</summary>
        public readonly List<string> Commands = new List<string>();

        public Comm5Clp(int port, int inputs) : base(port) { Inputs = inputs; }

        /// <summary>args: port [inputs hex] [output:input[,input] gates...]</summary>
        public static IDisposable Start(string[] args)
        {
            var board = new Comm5Clp(int.Parse(args[0]), args.Length > 1 ? Convert.ToInt32(args[1], 16) : 0);
            for (int i = 2; i < args.Length; i++)
                board.Gates[int.Parse(args[i].Split(':')[0])] = Array.ConvertAll(args[i].Split(':')[1].Split(','), int.Parse);
            return board;
        }

        public bool Input(int n) { return (Inputs >> (n - 1) & 1) == 1; }

        public void SetInput(int n, bool on) { lock (Commands) Inputs = on ? Inputs | 1 << (n - 1) : Inputs & ~(1 << (n - 1)); }

        protected override void Serve(TcpClient client)
        {
            var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
            var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
            writer.WriteLine("100 Comm5 ready");
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                var part = line.Split(' ');
                lock (Commands)
                {
                    if (line == "QUERY") writer.WriteLine("210 " + Inputs.ToString("X4"));
                    else if (line == "OUTPUTS") writer.WriteLine("211 " + Outputs.ToString("X4"));
                    else if ((part[0] == "SET" || part[0] == "RESET") && part.Length == 2)
                    {
                        Commands.Add(line);
                        int n = int.Parse(part[1]), bit = 1 << (n - 1);
                        if (part[0] == "RESET" && (Outputs & bit) != 0 && Gates.ContainsKey(n))
                            foreach (var input in Gates[n]) Inputs ^= 1 << (input - 1);
                        Outputs = part[0] == "SET" ? Outputs | bit : Outputs & ~bit;
                        writer.WriteLine("200 OK");
                    }
                    else writer.WriteLine("500 ERRO");
                }
            }
        }
    }
}
