// Stand-in: the Intelbras CT3000 access controller of 024, through the NetSDK stand-in: four doors that
// ACCESS_OPEN/ACCESS_CLOSE move and DOOR reports, and card reads pushed to listening clients as ACCESS events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devices
{
    public class Ct3000 : NetSdkDevice
    {
        /// <summary>Door state by channel (door 1 is channel 0).</summary>
        public readonly bool[] Open = new bool[4];

        private readonly List<string> pending = new List<string>();

        /// <summary>cards: "channel:ENTRY|EXIT:number" reads that wait for the first client that listens.</summary>
        public Ct3000(int port, string user, string password, params string[] cards) : base(port, user, password)
        {
            foreach (var card in cards)
            {
                var parts = card.Split(':');
                Swipe(int.Parse(parts[0]), parts[1], parts[2]);
            }
        }

        /// <summary>
        /// args: port user password [channel:ENTRY|EXIT:card ...]. Each line read on stdin, channel:ENTRY|EXIT:card,
        /// is a card read now.
        /// </summary>
        public static IDisposable Start(string[] args)
        {
            var controller = new Ct3000(int.Parse(args[0]), args[1], args[2], args.Skip(3).ToArray());
            new System.Threading.Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var parts = line.Trim().Split(':');
                    int channel;
                    if (parts.Length == 3 && int.TryParse(parts[0], out channel) && (parts[1] == "ENTRY" || parts[1] == "EXIT"))
                        controller.Swipe(channel, parts[1], parts[2]);
                    else
                        Console.Error.WriteLine("expected channel:ENTRY|EXIT:card, got " + line);
                }
            }) { IsBackground = true }.Start();
            return controller;
        }

        /// <summary>A card read at the reader of the door in this channel, in this direction (ENTRY or EXIT).</summary>
        public void Swipe(int channel, string direction, string card)
        {
            var line = string.Join("\t", "EVENT", "ACCESS", channel, direction, card);
            lock (pending)
                if (!Push(line))
                    pending.Add(line);
        }

        protected override void Listening()
        {
            lock (pending)
            {
                pending.ForEach(line => Push(line));
                pending.Clear();
            }
        }

        protected override bool Command(Connection connection, string[] fields)
        {
            int channel;
            if (fields[0] != "ACCESS_OPEN" && fields[0] != "ACCESS_CLOSE" && fields[0] != "DOOR")
                return false;
            if (fields.Length < 2 || !int.TryParse(fields[1], out channel) || channel < 0 || channel >= Open.Length)
                connection.Send("ERR\tno door in channel " + (fields.Length < 2 ? "" : fields[1]));
            else if (fields[0] != "DOOR")
            {
                Open[channel] = fields[0] == "ACCESS_OPEN";
                connection.Send("OK");
            }
            else
                connection.Send("OK\t" + (Open[channel] ? "OPEN" : "CLOSE"));
            return true;
        }
    }
}
