// Stand-in: the MR6100 UHF reader that 045 reaches through its SDK (stubs/RFID_StandardProtocol). INVENTORY buffers
// the tags in the field and answers their count; each BUFFER hands out the next batch (two at most) of EPCs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devices
{
    public class Mr6100 : LineDevice
    {
        /// <summary>EPCs (24 hex chars) of the tags in the field.</summary>
        public readonly List<string> Tags = new List<string>();
        private readonly Queue<string> buffer = new Queue<string>();

        public Mr6100(int port, params string[] tags) : base(port)
        {
            Tags.AddRange(tags);
        }

        /// <summary>args: port [epc...]</summary>
        public static IDisposable Start(string[] args)
        {
            return new Mr6100(int.Parse(args[0]), args.Skip(1).ToArray());
        }

        protected override string Answer(string command)
        {
            if (command == "INVENTORY")
            {
                lock (Tags) Tags.ForEach(buffer.Enqueue);
                return buffer.Count.ToString();
            }
            if (command == "BUFFER")
                return string.Join(" ", Enumerable.Range(0, Math.Min(2, buffer.Count)).Select(i => buffer.Dequeue()));
            return null;
        }
    }
}
