/*
 * Bundles a reader event's kind, message, optional close type and a private copy of packet bytes
 * for event handlers. The constructors that take an index strip the framing, while the others copy
 * the bytes as given. A null packet leaves Payload null.
 */
using System;

namespace weltetra.reader.api
{
    public class ReaderEventArgs : EventArgs
    {
        private ReaderEventKind kind;
        private string message;
        private byte[] payload;
        private CloseType closeType = CloseType.None;
        

        public ReaderEventArgs(ReaderEventKind kind, string message, byte[] packet, int length)
            : this(kind, message, packet, 0, length)
        {

        }

        public ReaderEventArgs(ReaderEventKind kind, string message, CloseType closeType)
            : this(kind, message, null, 0, 0)
        {
            this.closeType = closeType;
        }

        /// <summary>
        /// Copies the bytes that follow the byte at index, stopping before the final CR LF. For a
        /// 7-byte frame at index 0, this yields the 4 payload bytes.
        /// </summary>
        public ReaderEventArgs(ReaderEventKind kind, string message, byte[] packet, int index, int length)
        {
            this.kind = kind;
            this.message = message;
            if (packet != null)
            {
                payload = new byte[length - 3 - index];
                System.Array.Copy(packet, index + 1, payload, 0, length - 3 - index);
            }
        }

        /// <summary>
        /// Uses the verbatim copy, so any framing bytes stay in Payload. The message then replaces
        /// the empty string.
        /// </summary>
        public ReaderEventArgs(ReaderEventKind kind, string message, byte[] packet)
            : this(kind, packet, packet == null ? 0 : packet.Length)
        {
            this.message = message;
        }

        public ReaderEventArgs(ReaderEventKind kind, byte[] packet, int length)
        {
            this.kind = kind;
            this.message = string.Empty;
            if (packet != null)
            {
                payload = new byte[length];
                System.Array.Copy(packet, 0, payload, 0, length);
            }
            
        }

        public ReaderEventKind Kind
        {
            set { kind = value; }
            get { return kind; }
        }

        public string Message
        {
            set { message = value; }
            get { return message; }
        }

        public byte[] Payload
        {
            get { return payload; }
        }

        public CloseType CloseType
        {
            get { return closeType; }
            set { closeType = value; }
       }
    }
}
