/*
 * A public static map from accented letters, lower and upper case, to two-character hex strings.
 * The dictionary is mutable and shared by every caller.
 */
namespace Lorrara.EVDERIX.Lib
{
    using System.Collections.Generic;

    public class CaracteresAcentuados
    {
        /// <summary>
        /// Keys are one-character strings, so lookups need a string, not a char.
        /// </summary>
        public static Dictionary<string, string> CARACTERES_ACENTURADOS =
            new Dictionary<string, string> 
            { 
                {"ç", "81"}, {"á", "8E"}, {"à", "8D"}, {"â", "8F"}, {"ã", "90"}, {"é", "91"}, {"ê", "92"}, {"í", "93"}, {"ó", "94"}, {"ô", "95"}, {"õ", "96"}, {"ú", "97"}, {"ñ", "99"},
                {"Ç", "80"}, {"Á", "83"}, {"À", "82"}, {"Â", "84"}, {"Ã", "85"}, {"É", "86"}, {"Ê", "87"}, {"Í", "88"}, {"Ó", "89"}, {"Ô", "8A"}, {"Õ", "8B"}, {"Ú", "8C"}, {"Ñ", "98"}
            };
    }
}
