// Stand-in helper: the character set of the LED panels 039, 041, 042 and 043 write to: ASCII, accented letters at 0x80-0x99.
using System.Linq;

namespace Devices
{
    public static class PanelText
    {
        private const string Accents = "ÇçÀÁÂÃÉÊÍÓÔÕÚàáâãéêíóôõúÑñ";

        public static string Decode(byte[] bytes, int start, int count)
        {
            return new string(bytes.Skip(start).Take(count).Select(b => b >= 0x80 && b < 0x80 + Accents.Length ? Accents[b - 0x80] : (char)b).ToArray());
        }
    }
}
