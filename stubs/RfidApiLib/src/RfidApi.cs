// Stand-in for the UHF serial reader's vendor library: only the members 050 calls. It talks to the reader (the
// `uhfserial` device stand-in) over the serial port with lines: "CLEAR" empties the reader's ID buffer, "IDENTIFY"
// answers the EPCs in the field. A reader that does not answer makes the call return nonzero.
using System;
using System.IO.Ports;

namespace RfidApiLib
{
    public class RfidApi
    {
        private SerialPort port;

        public int BaudRate { get; set; }

        public int OpenCommPort(string name)
        {
            try
            {
                port = new SerialPort(name, BaudRate) { ReadTimeout = 2000, NewLine = "\n" };
                port.Open();
                return 0;
            }
            catch (Exception)
            {
                port = null;
                return 1;
            }
        }

        public int ClearIdBuf()
        {
            return Call("CLEAR") == "OK" ? 0 : 1;
        }

        /// <summary>Fills one row of buf per tag in the field (12 EPC bytes each); count is the number of rows.</summary>
        public int EpcMultiTagIdentify(ref byte[,] buf, ref byte count, ref byte flag)
        {
            var reply = Call("IDENTIFY");
            count = 0;
            if (reply == null) return 1;
            foreach (var epc in reply.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (count == buf.GetLength(0)) break;
                for (int b = 0; b < Math.Min(epc.Length / 2, buf.GetLength(1)); b++)
                    buf[count, b] = Convert.ToByte(epc.Substring(b * 2, 2), 16);
                count++;
            }
            return 0;
        }

        private string Call(string command)
        {
            try
            {
                port.DiscardInBuffer();
                port.WriteLine(command);
                return port.ReadLine().TrimEnd('\r');
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
