// Stand-in: the Saturno LED panel that 040 PainelSaturno drives over TCP. Frames are 02 cmd ... 03: 40 clears,
// 30 draws a text line (x, y, font, RGB colour, length, Latin-1 text), 31 draws an arrow (x, y, code), 41 refreshes,
// which makes what was drawn since the clear the panel's screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Devices
{
    public class SaturnoPanel : TcpDevice
    {
        private readonly List<string> drawing = new List<string>();

        /// <summary>What the panel shows: "text y=Y font=FF color=RRGGBB" lines and "arrow y=Y code=CC".</summary>
        public List<string> Screen { get; private set; } = new List<string>();

        /// <summary>Refreshes received.</summary>
        public int Refreshes { get; private set; }

        public SaturnoPanel(int port) : base(port)
        {
        }

        /// <summary>args: port</summary>
        public static IDisposable Start(string[] args)
        {
            return new SaturnoPanel(int.Parse(args[0]));
        }

        protected override void Serve(TcpClient client)
        {
            var s = client.GetStream();
            int stx;
            while ((stx = s.ReadByte()) >= 0)
            {
                if (stx != 0x02)
                    throw new InvalidDataException("expected STX, got " + stx.ToString("X2"));
                int cmd = s.ReadByte();
                lock (this)
                {
                    if (cmd == 0x40)
                        drawing.Clear();
                    else if (cmd == 0x41)
                    {
                        Screen = new List<string>(drawing);
                        Console.WriteLine(string.Join(" | ", Screen));
                        Refreshes++;
                    }
                    else if (cmd == 0x30)
                    {
                        var head = Read(s, 9);
                        var text = Encoding.GetEncoding("ISO-8859-1").GetString(Read(s, head[8]));
                        drawing.Add(string.Format("{0} y={1} font={2:X2} color={3}", text, head[2] << 8 | head[3], head[4], BitConverter.ToString(head, 5, 3).Replace("-", "")));
                    }
                    else if (cmd == 0x31)
                    {
                        var head = Read(s, 5);
                        drawing.Add(string.Format("arrow y={0} code={1:X2}", head[2] << 8 | head[3], head[4]));
                    }
                    else
                        throw new InvalidDataException("unknown command " + cmd.ToString("X2"));
                }
                if (s.ReadByte() != 0x03)
                    throw new InvalidDataException("expected ETX");
            }
        }

        internal static byte[] Read(Stream s, int count)
        {
            var bytes = new byte[count];
            for (int n = 0, got; n < count; n += got)
                if ((got = s.Read(bytes, n, count - n)) <= 0)
                    throw new EndOfStreamException();
            return bytes;
        }
    }
}
