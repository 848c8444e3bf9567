/*
 * Wraps a payload in a frame of a leading '>' byte and a trailing CR LF, and records whether a
 * reply is expected.
 */
using System;

namespace weltetra.reader.api
{
    public class PACKET
    {
        public bool bResponseRequired;
        public byte[] packet;

        public PACKET(byte[] payload, int length, bool bResponseRequired)
        {
            this.bResponseRequired = bResponseRequired;
            // For example, a length of 4 gives a 7-byte frame.
            packet = new byte[length + 3];

            // 安给前 '>'
            packet[0] = 62;

            //payload 安浑覆
            System.Array.Copy(payload, 0, packet, 1, length);

            // '\r' '\n'
            packet[length + 1] = 13;
            packet[length + 2] = 10;
        }
    }
}
