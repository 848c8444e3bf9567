// Stand-in: the sample (moisture) meter of 007 (serial) and 034 (TCP). Every interval it measures the sample
// given at start (its number counts up) and sends the printout as text lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Devices
{
    public class SampleMeter : TcpDevice
    {
        private readonly string produto;
        private readonly decimal umidade, temperatura;
        private readonly int interval;
        private readonly SerialPort serial;
        private volatile bool running = true;

        /// <summary>The numbers of the samples sent, in order.</summary>
        public readonly List<int> Sent = new List<int>();

        /// <summary>Connections accepted so far.</summary>
        public int Connections { get; private set; }

        /// <summary>A meter on TCP, 127.0.0.1:port.</summary>
        public SampleMeter(int port, int interval, string produto, decimal umidade, decimal temperatura) : base(port)
        {
            this.interval = interval;
            this.produto = produto;
            this.umidade = umidade;
            this.temperatura = temperatura;
        }

        /// <summary>A meter on a serial port (the device end of a pty pair).</summary>
        public SampleMeter(string portName, int interval, string produto, decimal umidade, decimal temperatura) : this(0, interval, produto, umidade, temperatura)
        {
            serial = new SerialPort(portName, 9600) { WriteTimeout = 500 };
            serial.Open();
            new Thread(() => Measure(text => serial.Write(text))) { IsBackground = true }.Start();
        }

        /// <summary>args: TCP port or serial port name, interval in ms, produto, umidade, temperatura</summary>
        public static IDisposable Start(string[] args)
        {
            int port, interval = int.Parse(args[1]);
            decimal umidade = decimal.Parse(args[3], CultureInfo.InvariantCulture), temperatura = decimal.Parse(args[4], CultureInfo.InvariantCulture);
            return int.TryParse(args[0], out port)
                ? new SampleMeter(port, interval, args[2], umidade, temperatura)
                : new SampleMeter(args[0], interval, args[2], umidade, temperatura);
        }

        protected override void Serve(TcpClient client)
        {
            Connections++;
            var stream = client.GetStream();
            Measure(text =>
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                stream.Write(bytes, 0, bytes.Length);
            });
        }

        /// <summary>Sends one printout per interval until the link fails or the meter is stopped.</summary>
        private void Measure(Action<string> send)
        {
            try
            {
                while (running)
                {
                    Thread.Sleep(interval);
                    int number;
                    lock (Sent)
                    {
                        number = Sent.Count + 1;
                        Sent.Add(number);
                    }
                    send(string.Format(CultureInfo.InvariantCulture,
                        "MEDIDOR DE UMIDADE\r\nAMOSTRA: {0:D4}\r\nPRODUTO: {1}\r\nUMIDADE: {2:0.0} %\r\nTEMPERATURA: {3:0.0} C\r\n",
                        number, produto, umidade, temperatura));
                }
            }
            catch (Exception) { }
        }

        public override void Dispose()
        {
            running = false;
            base.Dispose();
            if (serial != null)
                try { serial.Close(); } catch { }
        }
    }
}
