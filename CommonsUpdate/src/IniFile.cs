/*
 * Parses the whole file once, in the constructor, into a map from section name to that section's
 * key/value pairs in file order. IniReadValue and GetKeys then answer from memory. A section
 * header that appears twice adds to the same list. A key that repeats is kept each time:
 * IniReadValue returns its first value, and GetKeys lists it once per occurrence.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CommonsUpdate
{
    /// <summary>
    /// Reads an ini file ([section] and key=value lines, ';' comments); sections and keys ignore case.
    /// </summary>
    public class IniFile
    {
        private readonly Dictionary<string, List<KeyValuePair<string, string>>> sections =
            new Dictionary<string, List<KeyValuePair<string, string>>>(StringComparer.OrdinalIgnoreCase);

        public IniFile(string path)
        {
            // Null until the first [section] header, so key lines above any header are skipped.
            List<KeyValuePair<string, string>> current = null;
            foreach (var raw in File.ReadAllLines(path))
            {
                var line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // Inner spaces are trimmed, so "[ Main ]" names the section "Main".
                    var name = line.Substring(1, line.Length - 2).Trim();
                    if (!sections.TryGetValue(name, out current))
                        sections[name] = current = new List<KeyValuePair<string, string>>();
                }
                else if (current != null && line.Length > 0 && !line.StartsWith(";") && line.Contains("="))
                {
                    // The condition above ensures an '=' exists. Splitting at the first one turns
                    // "a=b=c" into key "a" and value "b=c".
                    var i = line.IndexOf('=');
                    current.Add(new KeyValuePair<string, string>(line.Substring(0, i).Trim(), line.Substring(i + 1).Trim()));
                }
            }
        }

        /// <summary>The value, or "" when the section or key is missing.</summary>
        public string IniReadValue(string section, string key)
        {
            List<KeyValuePair<string, string>> entries;
            // Linear scan of the section's pairs, so the earliest duplicate key wins.
            if (sections.TryGetValue(section, out entries))
                foreach (var e in entries)
                    if (string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase))
                        return e.Value;
            return "";
        }

        public List<string> GetKeys(string section)
        {
            var keys = new List<string>();
            List<KeyValuePair<string, string>> entries;
            if (sections.TryGetValue(section, out entries))
                foreach (var e in entries)
                    keys.Add(e.Key);
            return keys;
        }
    }
}
