// Stand-in: the UHF serial reader that 050 reaches through RfidApiLib (stubs/RfidApiLib), on one end of a pty pair
// (run under LD_PRELOAD=out/stubs/libserialpty.so). CLEAR empties its ID buffer; IDENTIFY adds the tags in the field
// to the buffer and answers the buffer's EPCs.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace Devices
{
    public class UhfSerial : IDisposable
    {
        /// <summary>EPCs (24 hex chars) of the tags in the field.</summary>
        public readonly List<string> Tags = new List<string>();
        public readonly List<string> Commands = new List<string>();
        private readonly List<string> buffer = new List<string>();
        private readonly SerialPort port;
        private volatile bool stopped;

        public UhfSerial(string portName, params string[] tags)
        {
            Tags.AddRange(tags);
            port = new SerialPort(portName, 9600) { ReadTimeout = 200, NewLine = "\n" };
            port.Open();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        /// <summary>args: pty [epc...]</summary>
        public static IDisposable Start(string[] args)
        {
            return new UhfSerial(args[0], args.Skip(1).ToArray());
        }

        private void Loop()
        {
            while (!stopped)
            {
                string command;
                try { command = port.ReadLine().Trim(); }
                catch (TimeoutException) { continue; }
                catch (Exception) { return; }
                lock (Commands) Commands.Add(command);
                if (command == "CLEAR")
                {
                    buffer.Clear();
                    port.WriteLine("OK");
                }
                else if (command == "IDENTIFY")
                {
                    lock (Tags) buffer.AddRange(Tags.Except(buffer));
                    port.WriteLine(string.Join(" ", buffer));
                }
            }
        }

        public void Dispose()
        {
            stopped = true;
            Thread.Sleep(300);
            port.Close();
        }
    }
}
