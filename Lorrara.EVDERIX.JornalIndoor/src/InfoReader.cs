/*
 * Parses a buffer of delimiter-separated scale readings and reports a weight only when the
 * compared readings agree. GetInfo splits the buffer at the Delimiter character and drops the
 * first entry. It then cuts a fixed-width field from each entry using InitialPos and Length, and
 * compares the first SecurityReads fields; any difference returns an instability message instead
 * of a weight. The extracted weight is also kept in FormattedBuffer. The RTS, DTR and handshake
 * properties are only stored here.
 */
using System;
namespace Lorrara.EVDERIX.JornalIndoor
{
    public class InfoReader
    {
        /// <summary>
        /// Character code used to split the buffer; 13 is carriage return.
        /// </summary>
        private int _delimiter = 13;
        /// <summary>
        /// Number of leading entries whose fields must match for a reading to count as stable.
        /// </summary>
        private int _securityReads = 4;
        /// <summary>
        /// Zero-based offset of the weight field inside each entry, and the field's width comes
        /// from _length.
        /// </summary>
        private int _initialPos = 4;
        private int _length = 5;
        private bool _rtsEnable = true;
        private bool _dtrEnable = true;
        private int _handshake = 1;
        private string _formattedBuffer;

        public bool DtrEnable
        {
            get
            {
                return _dtrEnable;
            }
            set
            {
                _dtrEnable = value;
            }
        }

        public int Handshake
        {
            get
            {
                return _handshake;
            }
            set
            {
                _handshake = value;
            }
        }

        public bool RtsEnable
        {
            get
            {
                return _rtsEnable;
            }
            set
            {
                _rtsEnable = value;
            }
        }

        public String FormattedBuffer
        {
            get
            {
                return _formattedBuffer;
            }
            set
            {
                _formattedBuffer = value;
            }
        }

        public int Delimiter
        {
            get
            {
                return _delimiter;
            }
            set
            {
                _delimiter = value;
            }
        }

        public int InitialPos
        {
            get
            {
                return _initialPos;
            }
            set
            {
                _initialPos = value;
            }
        }

        public int Length
        {
            get
            {
                return _length;
            }
            set
            {
                _length = value;
            }
        }

        public int SecurityReads
        {
            get
            {
                return _securityReads;
            }
            set
            {
                _securityReads = value;
            }
        }

        public String GetInfo(String buffer, out string pesoAtual)
        {
            pesoAtual = null;
            // Empty entries are removed, so back-to-back delimiters do not count as readings; for
            // example "A\r\rB\r" gives two entries.
            String[] arrayBuffer = buffer.Split(new char[] { (char)Delimiter }, System.StringSplitOptions.RemoveEmptyEntries);

            //Garante pelo menos a quantidade de leituras necessarias para comparar estabilidade.
            if (arrayBuffer.Length < _securityReads)
            {
                return "Unstable";
            }

            // Shifts the entries one place left, so the first original entry is discarded. The
            // length stays the same, so the last entry now fills the last two slots.
            Array.Copy(arrayBuffer, 1, arrayBuffer, 0, arrayBuffer.Length - 1); //shift the array

            // With the default of 4, a buffer needs at least five entries to get past here;
            // exactly four entries return this message rather than "Unstable".
            if (arrayBuffer.Length <= SecurityReads)
            {
                return "Não foi possível realizar a leitura mínima.";
            }

            // With the defaults an entry needs at least 9 characters to yield a field.
            if (arrayBuffer[1] != null && arrayBuffer[1].Length > InitialPos && arrayBuffer[1].Length >= InitialPos + Length)
            {
                // Takes Length characters starting at InitialPos, e.g. "ABCD12345" with 4 and 5
                // gives "12345"; a shorter entry counts as "0".
                pesoAtual = arrayBuffer[1].Substring(InitialPos, Length);
            }
            else
            {
                pesoAtual = "0";
            }

            // FormattedBuffer is updated even when the readings later prove unstable.
            this._formattedBuffer = pesoAtual;

            // Compares the fields of entries 0 to SecurityReads-1 with entry 1's field. Entry 1 is
            // within that range and always matches itself. For example, fields 12345, 12345,
            // 12345, 12350 return the instability message.
            for (int counter = 0; counter < SecurityReads; counter++)
            {
                String nextPesoAtual = "0";

                if (arrayBuffer[counter] != null && arrayBuffer[counter].Length > InitialPos && arrayBuffer[counter].Length >= InitialPos + Length)
                {
                    nextPesoAtual = arrayBuffer[counter].Substring(InitialPos, Length);
                }

                if (!pesoAtual.Equals(nextPesoAtual))
                {
                    return "Peso instável.";
                }

            }

            // Reached only when every compared field matched.
            return pesoAtual;
        }
    }
}
