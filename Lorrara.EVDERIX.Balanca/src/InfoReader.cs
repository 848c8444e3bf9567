/*
 * Extracts a weight from a buffer of scale frames and decides whether it is stable. The buffer is
 * split on DelimiterRegex when that is set, otherwise on the single character whose code is
 * Delimiter (13 by default, a carriage return). A fixed-width field at InitialPos/Length is cut
 * from the newest complete frames and compared across SecurityReads of them. SerialReader fills
 * these properties from configuration and also uses DelimiterLength and SecurityReads to size its
 * reads.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.Balanca
{
    public class InfoReader
    {
        private int _delimiter = 13;
        private int _securityReads = 4;
        private int _initialPos = 4;
        private int _length = 5;
        private int _delimiterLength = 30;
        private string _delimiterRegex = "";

        public int DelimiterLength
        {
            get { return _delimiterLength; }
            set {  _delimiterLength = value; }
        }

        public string FormattedBuffer { get; set; }

        public int Delimiter
        {
            get { return _delimiter; }
            set {  _delimiter = value; }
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
            get { return _length; }
            set
            {
                _length = value;
            }
        }

        public int SecurityReads
        {
            get { return _securityReads; }
            set
            {
                _securityReads = value;
            }
        }

        public string DelimiterRegex
        {
            get { return _delimiterRegex; }
            set { _delimiterRegex = value; }
        }

        public string GetInfo(string buffer, out string pesoAtual)
        {
            pesoAtual = null;
            var detach = !string.IsNullOrEmpty(DelimiterRegex) ? Regex.Split(buffer, DelimiterRegex).Where(x => !string.IsNullOrEmpty(x)).ToArray() : buffer.Split(new[] { (char)Delimiter }, StringSplitOptions.RemoveEmptyEntries);

            // At least SecurityReads + 2 pieces are required, which is six with the default of 4;
            // fewer means not enough complete frames were captured.
            if (detach.Length < _securityReads + 2)
                return "Unstable";

            // Orders the pieces newest first, dropping the final (possibly partial) piece and,
            // through Take(Length - 2), the oldest one. For example, pieces A..F become E, D, C,
            // B.
            var last = detach.Reverse().Skip(1).Take(detach.Length - 2).ToArray();

            if (last[0] != null && last[0].Length >= InitialPos + Length)
                pesoAtual = last[0].Substring(InitialPos, Length).Trim();
            else
            {
                pesoAtual = "0";
                Logger.Log(string.Format("Peso capturado = {0}, posição inicial = {1}, tamanho = {2} ", last[0], InitialPos, Length), EventLogEntryType.Error);
            }

            // Stores the newest field before the stability check, so it is kept even when an
            // instability message is returned.
            FormattedBuffer = pesoAtual;
            // Index 0 is compared with itself, so the loop requires the newest SecurityReads
            // frames to carry the same field. Any mismatch, including a frame too short (counted
            // as "0"), returns a message while pesoAtual keeps the newest value.
            for (int i = 0; i < SecurityReads; i++)
            {
                string temp = "0";
                if (last[i] != null && last[i].Length >= InitialPos + Length)
                    temp = last[i].Substring(InitialPos, Length).Trim();

                if (!pesoAtual.Equals(temp))
                    return "Peso instável.";

            }
            return pesoAtual;
        }
    }
}
