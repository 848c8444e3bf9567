// Stand-in: the Spider LED panels over TCP, in the three frame variants the modules send:
// "spider" (041)   01 02 01 82 LEN body 03 BCC, BCC over the bytes from the second SOH to ETX;
// "capital" (042)  01 02 01 82 LEN body 03 BCC, BCC over the bytes from STX to ETX;
// "crc16" (043)    01 02 50 01 01 AA 01 01 82 01 01 LENhi LENlo data 03 CRChi CRClo, CRC-16 (0x1021, from FFFF) over SOH..ETX.
// BCC: for each byte, s = ((s ^ b) << 1) & FF. Display options lead the body (bytes that are not text); the rest is the
// text. A frame that checks is shown and, when an answer byte was given at start, answered with it; else NAK (15).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

namespace Devices
{
    public class SpiderPanel : TcpDevice
    {
        private readonly string variant;
        private readonly int answer;

        /// <summary>The text shown and the option bytes (hex) that came before it.</summary>
        public string Text { get; private set; }
        public string Options { get; private set; }

        /// <summary>Frames received; Rejected counts those whose check failed.</summary>
        public int Frames { get; private set; }
        public int Rejected { get; private set; }

        /// <summary>variant: spider, capital or crc16; answer: the byte sent for a good frame, -1 for none.</summary>
        public SpiderPanel(int port, string variant, int answer = -1) : base(port)
        {
            this.variant = variant;
            this.answer = answer;
        }

        /// <summary>args: port variant [answer byte, hex]</summary>
        public static IDisposable Start(string[] args)
        {
            return new SpiderPanel(int.Parse(args[0]), args[1], args.Length > 2 ? Convert.ToInt32(args[2], 16) : -1);
        }

        protected override void Serve(TcpClient client)
        {
            var s = client.GetStream();
            bool crc = variant == "crc16";
            while (true)
            {
                byte[] head;
                try { head = SaturnoPanel.Read(s, crc ? 13 : 5); }
                catch (System.IO.EndOfStreamException) { return; }
                int length = crc ? head[11] << 8 | head[12] : head[4];
                var frame = head.Concat(SaturnoPanel.Read(s, length + (crc ? 3 : 2))).ToArray();
                int end = frame.Length - (crc ? 2 : 1);
                bool ok = frame[0] == 0x01 && frame[1] == 0x02 && frame[end - 1] == 0x03 && (crc
                    ? Crc(frame, end) == (frame[end] << 8 | frame[end + 1])
                    : Bcc(frame, variant == "spider" ? 2 : 1, end) == frame[end]);
                lock (this)
                {
                    if (ok)
                        Show(frame.Skip(head.Length).Take(length).ToList());
                    else
                        Rejected++;
                    Frames++;
                }
                if (answer >= 0 || !ok)
                    s.WriteByte((byte)(ok ? answer : 0x15));
            }
        }

        /// <summary>041: a fixed 6-byte block, then text; 042: 30, effect bytes, text, 00; 043: AA options, then text.</summary>
        private void Show(List<byte> body)
        {
            int options;
            if (variant == "spider")
                options = 6;
            else if (variant == "capital")
            {
                body = body.Skip(1).Take(body.Count - 2).ToList();
                options = body.TakeWhile(b => b < 0x20 || b > 0x99).Count();
            }
            else
                for (options = 0; options < body.Count && body[options] == 0xAA; options += body[options + 1] == 0x40 ? 3 : 2) { }
            Options = BitConverter.ToString(body.Take(options).ToArray()).Replace("-", "");
            Text = PanelText.Decode(body.ToArray(), options, body.Count - options);
            Console.WriteLine(Text);
        }

        private static int Bcc(byte[] frame, int from, int to)
        {
            int sum = 0;
            for (int i = from; i < to; i++)
                sum = ((sum ^ frame[i]) << 1) & 0xFF;
            return sum;
        }

        private static int Crc(byte[] frame, int to)
        {
            int crc = 0xFFFF;
            for (int i = 0; i < to; i++)
            {
                crc ^= frame[i] << 8;
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 0x8000) != 0 ? (crc << 1 ^ 0x1021) & 0xFFFF : crc << 1 & 0xFFFF;
            }
            return crc;
        }
    }
}
