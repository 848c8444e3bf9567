/*
 * String helpers for space-separated hex text and for testing one bit of an int.
 */
namespace Lorrara.EVDERIX.Lib
{
    using System;

    public class Converters
    {
        public static string HexToString(string buffer)
        {
            string value_pt = string.Empty;

            if (buffer.Length > 0)
            {
                // CRLFs are dropped and empty parts from doubled spaces are skipped, so "41  42"
                // gives "AB".
                string[] valuesplit = buffer.Replace("\r\n","").Split(' ');
                foreach (string hex in valuesplit)
                {
                    if (hex != string.Empty)
                    {
                        value_pt += Char.ConvertFromUtf32(Convert.ToInt32(hex, 16));
                    }
                }
            }

            return value_pt;
        }


        public static string StringToHex(string _pesoHex, string pesoString)
        {
            foreach (var letra in pesoString)
            {
                // Appends each char's lower-case hex code and a space to the prefix, so ("", "AB")
                // gives "41 42 ".
                _pesoHex = _pesoHex + Convert.ToInt32(letra).ToString("x") + " ";
            }

            return _pesoHex;
        }


        public static bool LePosicao(int numero, int posicao)
        {
            // posicao counts from 1: for 5 (binary 101), positions 1 and 3 are true and position 2
            // is false.
            return (numero & (1 << posicao-1)) != 0;
        }
    }
}
