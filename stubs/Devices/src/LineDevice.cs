// Stand-in base: a TCP device that takes one command per line and answers each with one line (none when null).
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Devices
{
    public abstract class LineDevice : TcpDevice
    {
        /// <summary>Every command line received, in order.</summary>
        public readonly List<string> Commands = new List<string>();

        protected LineDevice(int port) : base(port) { }

        protected override void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = NewLine };
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                line = line.TrimStart(Prefix);
                lock (Commands) Commands.Add(line);
                string answer;
                lock (this) answer = Answer(line);
                if (answer != null) writer.WriteLine(answer);
            }
        }

        protected virtual string NewLine { get { return "\n"; } }

        protected virtual char Prefix { get { return '\0'; } }

        /// <summary>The answer line to a command, or null for none.</summary>
        protected abstract string Answer(string command);
    }
}
