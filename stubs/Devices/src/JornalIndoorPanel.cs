// Stand-in: the serial indoor news panel that 008 JornalIndoor drives, on the device end of a pty pair.
// It reads the header frame, the body start, the text and the body end, and shows the text of each whole message.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace Devices
{
    public class JornalIndoorPanel : IDisposable
    {
        private static readonly byte[] Header = { 0x1B, 0x4E, 0x01, 0x48, 0x00, 0x0A, 0x0F, 0x02, 0x0B, 0x02, 0x0E, 0x33, 0x04 };
        private static readonly byte[] BodyStart = new byte[] { 0x1B, 0x4E, 0x01, 0x52, 0x01, 0x20, 0x05 }.Concat(new byte[32]).Concat(new byte[] { 0x40 }).ToArray();
        private static readonly byte[] BodyEnd = { 0x00, 0x0A, 0x04 };
        private readonly SerialPort port;
        private readonly List<byte> buffer = new List<byte>();
        private volatile bool running = true;

        /// <summary>The text the panel shows (the last whole message).</summary>
        public string Text { get; private set; }

        /// <summary>Every whole message received, in order.</summary>
        public readonly List<string> Messages = new List<string>();

        public JornalIndoorPanel(string devicePort, int baudRate = 38400)
        {
            port = new SerialPort(devicePort, baudRate) { ReadTimeout = 200 };
            port.Open();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        /// <summary>args: devicePort [baudrate]</summary>
        public static IDisposable Start(string[] args)
        {
            return new JornalIndoorPanel(args[0], args.Length > 1 ? int.Parse(args[1]) : 38400);
        }

        private void Loop()
        {
            var chunk = new byte[256];
            while (running)
            {
                int n;
                try { n = port.Read(chunk, 0, chunk.Length); }
                catch (TimeoutException) { continue; }
                catch { return; }
                buffer.AddRange(chunk.Take(n));
                Parse();
            }
        }

        /// <summary>Takes whole messages off the buffer; bytes that start no header are dropped.</summary>
        private void Parse()
        {
            while (buffer.Count > 0 && !StartsWith(Header, 0))
            {
                if (buffer.Count < Header.Length && Header.Take(buffer.Count).SequenceEqual(buffer))
                    return;
                buffer.RemoveAt(0);
            }
            int start = Header.Length + BodyStart.Length;
            if (buffer.Count < start)
                return;
            if (!StartsWith(BodyStart, Header.Length))
            {
                buffer.RemoveAt(0);
                Parse();
                return;
            }
            for (int i = start; i + BodyEnd.Length <= buffer.Count; i++)
                if (StartsWith(BodyEnd, i))
                {
                    var text = new string(buffer.Skip(start).Take(i - start).Select(b => (char)b).ToArray());
                    lock (Messages) { Messages.Add(text); Text = text; }
                    Console.WriteLine(text);
                    buffer.RemoveRange(0, i + BodyEnd.Length);
                    Parse();
                    return;
                }
        }

        private bool StartsWith(byte[] part, int at)
        {
            return buffer.Count >= at + part.Length && buffer.Skip(at).Take(part.Length).SequenceEqual(part);
        }

        public void Dispose()
        {
            running = false;
            try { port.Close(); } catch { }
        }
    }
}
