// Stand-in for the MR6100 vendor SDK: only the members 045 calls. It talks to the reader (the `mr6100` device
// stand-in) over TCP with lines: "INVENTORY" answers the count of tags in the field, "BUFFER" a batch of their EPCs.
// A call that gets no answer returns nonzero, as the SDK does when the reader is silent.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace DLL
{
    public struct hComSocket
    {
        public int hCom;
        public Socket sockClient;
    }

    public struct BufferData
    {
        public byte[] Data;
    }

    public class RFID_StandardProtocol
    {
        private const int Timeout = 3000;

        public int Socket_ConnectSocket(ref Socket sockClient, string ip, int port)
        {
            try
            {
                sockClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = Timeout, SendTimeout = Timeout };
                sockClient.Connect(ip, port);
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        public void Socket_CloseSocket(Socket sockClient)
        {
            if (sockClient != null) sockClient.Close();
        }

        /// <summary>Asks for an inventory; recCount is the number of tags buffered for BufferM_GetTagData.</summary>
        public int GEN2_MultiTagInventory(hComSocket com, ref int recCount, byte address)
        {
            var reply = Call(com, "INVENTORY");
            return reply != null && int.TryParse(reply, out recCount) ? 0 : 1;
        }

        /// <summary>Fetches the next batch of buffered tags: len entries of data get their EPC bytes.</summary>
        public int BufferM_GetTagData(hComSocket com, ref int len, BufferData[] data, byte address)
        {
            var reply = Call(com, "BUFFER");
            if (reply == null) return 1;
            var epcs = reply.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            len = Math.Min(epcs.Length, data.Length);
            for (int i = 0; i < len; i++)
                for (int b = 0; b < epcs[i].Length / 2; b++)
                    data[i].Data[b] = Convert.ToByte(epcs[i].Substring(b * 2, 2), 16);
            return 0;
        }

        private static string Call(hComSocket com, string command)
        {
            try
            {
                com.sockClient.Send(Encoding.ASCII.GetBytes(command + "\n"));
                var line = new StringBuilder();
                var one = new byte[1];
                while (com.sockClient.Receive(one) == 1 && one[0] != '\n')
                    line.Append((char)one[0]);
                return one[0] == '\n' ? line.ToString() : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
