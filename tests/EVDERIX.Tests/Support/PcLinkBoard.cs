using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace EVDERIX.Tests.Support
{
    /// <summary>
    /// A Toledo board as the stubs/PClink and stubs/TBR.PCLINK7 stand-ins keep it: key=value lines in a file named after
    /// its address, in the folder PCLINK_DIR (the tests' own, inherited by the 057 consoles that 031 starts).
    /// </summary>
    public class PcLinkBoard : IDisposable
    {
        public static readonly string Dir = Path.Combine(Modules.WorkDir, "pclink");
        private readonly string _file;
        private readonly List<Thread> _gates = new List<Thread>();
        private volatile bool _stop;

        static PcLinkBoard()
        {
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("PCLINK_DIR", Dir);
        }

        public PcLinkBoard(string address, params string[] lines)
        {
            _file = Path.Combine(Dir, address);
            File.WriteAllLines(_file, lines);
        }

        /// <summary>A key of the board (null when missing); a set replaces the whole file at once, as the stand-ins do.</summary>
        public string this[string key]
        {
            get { return File.ReadAllLines(_file).Where(l => l.StartsWith(key + "=")).Select(l => l.Substring(key.Length + 1)).FirstOrDefault(); }
            set
            {
                var tmp = _file + ".test";
                File.WriteAllLines(tmp, File.ReadAllLines(_file).Where(l => !l.StartsWith(key + "=")).Concat(new[] { key + "=" + value }));
                File.Replace(tmp, _file, null);
            }
        }

        public int In { get { return int.Parse(this["in"]); } set { this["in"] = value.ToString(); } }

        public int Out { get { return int.Parse(this["out"] ?? "0"); } }

        /// <summary>A gate wired to the board: each time output saida goes high it moves, toggling the inputs in mask.</summary>
        public PcLinkBoard Gate(int saida, int mask)
        {
            var gate = new Thread(() =>
            {
                for (bool was = false; !_stop; Thread.Sleep(20))
                {
                    bool high = (Out >> saida & 1) == 1;
                    if (high && !was)
                        In ^= mask;
                    was = high;
                }
            }) { IsBackground = true };
            gate.Start();
            _gates.Add(gate);
            return this;
        }

        public void Dispose()
        {
            _stop = true;
            _gates.ForEach(g => g.Join());
            File.Delete(_file);
        }
    }
}
