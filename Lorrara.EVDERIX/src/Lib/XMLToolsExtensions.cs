using System.Collections.Generic;

namespace Lorrara.EVDERIX.Lib
{
    /// <summary>
    /// XMLTools over a request or reply held as bytes; a missing parameter gives null here.
    /// </summary>
    public static class XMLToolsExtensions
    {
        public static string extractStringParam(this byte[] data, string attribute)
        {
            return XMLTools.extractNode(data, attribute) == null ? null : XMLTools.extractStringParam(data, attribute);
        }

        public static int extractIntParam(this byte[] data, string attribute)
        {
            return XMLTools.extractIntParam(data, attribute);
        }

        public static Dictionary<string, string> GetResults(this byte[] data)
        {
            return XMLTools.GetResults(data);
        }
    }
}
