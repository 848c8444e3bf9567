// Stand-in: the Saturno barrier as 029 ClpSaturno talks to it (TCP, requests STX cmd ETX). 'p' opens, 'o' closes,
// 's' answers 7 lines: LSP, HSP, SP (the set point: HSP when open, LSP when closed), PSEN (1 = sensor clear), and
// three more. LSP, HSP and the sensor are given at start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Devices
{
    public class SaturnoBarrier : TcpDevice
    {
        private readonly int lsp, hsp;

        public bool Open { get; set; }
        public bool SensorClear { get; set; }

        /// <summary>Commands received ('p', 'o', 's'), in order.</summary>
        public readonly List<char> Commands = new List<char>();

        public SaturnoBarrier(int port, int lsp, int hsp, bool sensorClear) : base(port)
        {
            this.lsp = lsp;
            this.hsp = hsp;
            SensorClear = sensorClear;
        }

        /// <summary>args: port [lsp] [hsp] [psen 1|0]</summary>
        public static IDisposable Start(string[] args)
        {
            return new SaturnoBarrier(int.Parse(args[0]), args.Length > 1 ? int.Parse(args[1]) : 0, args.Length > 2 ? int.Parse(args[2]) : 900, args.Length <= 3 || args[3] == "1");
        }

        protected override void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                if (b != 2) continue;
                var command = (char)stream.ReadByte();
                if (stream.ReadByte() != 3) continue;
                lock (Commands) Commands.Add(command);
                if (command == 'p') { Open = true; writer.WriteLine("\u0002open_barrier:OK\u0003"); }
                else if (command == 'o') { Open = false; writer.WriteLine("\u0002close_barrier:OK\u0003"); }
                else if (command == 's')
                    foreach (var line in new[] { "STATUS", "LSP:" + lsp, "HSP:" + hsp, "SP:" + (Open ? hsp : lsp), "PSEN:" + (SensorClear ? 1 : 0), "MODE:1", "END" })
                        writer.WriteLine("\u0002" + line + "\u0003");
                else writer.WriteLine("\u0002" + command + ":ERR\u0003");
            }
        }
    }
}
