// Stand-in: the WelteTra RF1000 reader as 055's reader api speaks to it (ASCII frames '>' + command + CR LF). Setters
// "x <name> <value>" are kept and shown by the getter "y <name>"; "e" (read one tag id) answers ">e<antenna>T<epc>"
// for the next tag in the field, in turn; nothing when the field is empty.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Devices
{
    public class Rf1000 : LineDevice
    {
        /// <summary>Tags in the field: antenna → EPC.</summary>
        public readonly Dictionary<string, string> Tags = new Dictionary<string, string>();
        public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();
        private int next;

        public Rf1000(int port) : base(port) { }

        /// <summary>args: port [antenna=epc...]</summary>
        public static IDisposable Start(string[] args)
        {
            var reader = new Rf1000(int.Parse(args[0]));
            foreach (var tag in args.Skip(1).Select(a => a.Split('=')))
                reader.Tags[tag[0]] = tag[1];
            return reader;
        }

        protected override string NewLine { get { return "\r\n"; } }

        protected override char Prefix { get { return '>'; } }

        protected override string Answer(string command)
        {
            // Answers are spaced, as the reader's are, so the client sees one frame per answer.
            Thread.Sleep(20);
            var words = command.Split(' ');
            if (words[0] == "x" && words.Length > 2)
                Settings[string.Join(" ", words, 1, words.Length - 2)] = words[words.Length - 1];
            else if (words[0] == "y" && words.Length > 1)
            {
                var name = string.Join(" ", words, 1, words.Length - 1);
                string value;
                return ">" + name + " " + (Settings.TryGetValue(name, out value) ? value : "0");
            }
            else if (command == "e")
                lock (Tags)
                    if (Tags.Count > 0)
                    {
                        var tag = Tags.ElementAt(next++ % Tags.Count);
                        return ">e" + tag.Key + "T" + tag.Value;
                    }
            return null;
        }
    }
}
