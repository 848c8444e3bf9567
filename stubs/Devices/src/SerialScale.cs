// Stand-in: the serial scale of 004 Balanca. It keeps sending weight frames "ST1 wwwwwkg\r" (weight in
// characters 4-8) at 4800 baud, 8N1 (a pty refuses 7 data bits); while unstable each frame carries another weight.
using System;
using System.IO.Ports;
using System.Threading;

namespace Devices
{
    public class SerialScale : IDisposable
    {
        private readonly SerialPort port;
        private readonly Random random = new Random();
        private volatile bool running = true;

        public int Weight { get; set; }
        public bool Unstable { get; set; }

        /// <summary>Frames sent so far.</summary>
        public int Frames { get; private set; }

        public SerialScale(string portName, int weight)
        {
            Weight = weight;
            port = new SerialPort(portName, 4800, Parity.None, 8, StopBits.One) { WriteTimeout = 500 };
            port.Open();
            new Thread(Send) { IsBackground = true }.Start();
        }

        /// <summary>args: serial port (the device end of a pty pair), weight</summary>
        public static IDisposable Start(string[] args)
        {
            return new SerialScale(args[0], int.Parse(args[1]));
        }

        private void Send()
        {
            while (running)
            {
                var weight = Unstable ? Weight + random.Next(1, 500) : Weight;
                try
                {
                    port.Write(string.Format("ST1 {0:D5}kg\r", weight));
                    Frames++;
                }
                catch (Exception) { } // nobody reading, or the link is gone: keep sending until disposed
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            running = false;
            try { port.Close(); } catch { }
        }
    }
}
