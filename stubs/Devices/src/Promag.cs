// Stand-in: the Promag GP60A reader of 047, a passive TCP reader: while a card is in its field it sends the card's
// frame (STX + 10 hex chars + CR LF + ETX) every 200 ms to each connected client; it reads nothing.
using System;
using System.Net.Sockets;
using System.Text;

namespace Devices
{
    public class Promag : TcpDevice
    {
        /// <summary>The card in the field as 10 hex chars, or null.</summary>
        public string Card { get; set; }

        public int Connections { get; private set; }

        public Promag(int port, string card = null) : base(port)
        {
            Card = card;
        }

        /// <summary>args: port [card]</summary>
        public static IDisposable Start(string[] args)
        {
            return new Promag(int.Parse(args[0]), args.Length > 1 ? args[1] : null);
        }

        protected override void Serve(TcpClient client)
        {
            Connections++;
            var socket = client.Client;
            while (!(socket.Poll(200000, SelectMode.SelectRead) && socket.Available == 0))
            {
                var card = Card;
                if (card != null)
                    socket.Send(Encoding.ASCII.GetBytes("\u0002" + card + "\r\n\u0003"));
            }
        }
    }
}
