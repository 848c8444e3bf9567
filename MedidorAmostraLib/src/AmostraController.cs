/*
 * Turns a meter's text buffer into a sample by applying each AmostraConfig to the buffer's lines,
 * and stores lists of samples in XML files through one shared serializer. Extract keeps only the
 * values that were found and fingerprints the buffer with MD5. GetXmlResultadoAmostra renders a
 * sample as escaped param elements, the date first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.MedidorAmostra.Lib
{
    /// <summary>Turns the meter's text into samples and keeps them in XML files.</summary>
    public class AmostraController
    {
        /// <summary>
        /// A single serializer is reused, since building an XmlSerializer for a type is costly.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(List<Amostra>));

        /// <summary>The sample of every value the configs find in the buffer; null when none is found.</summary>
        public Amostra Extract(string buffer, AmostraConfig[] configs)
        {
            if (string.IsNullOrEmpty(buffer) || configs == null)
                return null;
            // CRLF is turned into LF first, so "a\r\nb" splits into "a" and "b"; without that step
            // the split would give "a", "" and "b", and the line numbers of every config would
            // shift.
            var lines = buffer.Replace("\r\n", "\n").Split('\n', '\r');
            var amostra = new Amostra { data = DateTime.Now, buffer = buffer };
            foreach (var config in configs)
            {
                var valor = ExtractValue(lines, config);
                if (valor != null)
                    amostra.valores.Add(new ParmsAux { chave = config.Key, valor = valor });
            }
            // When no config found anything, the caller gets null instead of an empty sample.
            if (amostra.valores.Count == 0)
                return null;
            // The fingerprint is the lowercase hex of the MD5 of the buffer's UTF-8 bytes, 32
            // characters long.
            using (var md5 = MD5.Create())
                amostra.md5 = string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(buffer)).Select(b => b.ToString("x2")));
            return amostra;
        }

        private static string ExtractValue(string[] lines, AmostraConfig config)
        {
            var index = config.Line;
            var hasText = !string.IsNullOrEmpty(config.SearchText);
            if (config.TypeSearch == TypeSearch.Texto)
            {
                // The first line containing SearchText is used; without SearchText, Texto mode
                // finds nothing.
                var found = hasText ? Array.FindIndex(lines, l => l.Contains(config.SearchText)) : -1;
                if (found < 0)
                    return null;
                index += found;
            }
            if (index < 0 || index >= lines.Length)
                return null;
            var text = lines[index];
            // When SearchText is set but absent from the line (possible in Linha mode), the whole
            // line is kept.
            var at = hasText ? text.IndexOf(config.SearchText, StringComparison.Ordinal) : -1;
            if (at >= 0)
                text = config.SearchPosition == TypePosition.Depois ? text.Substring(at + config.SearchText.Length) : text.Substring(0, at);
            // A StartIndex past the end leaves empty text, which returns null below.
            if (config.StartIndex > 0)
                text = config.StartIndex < text.Length ? text.Substring(config.StartIndex) : "";
            // A length of 0, or one that reaches past the end, keeps the rest of the text.
            if (config.LengthCaracters > 0 && config.LengthCaracters < text.Length)
                text = text.Substring(0, config.LengthCaracters);
            // The delimiter cut comes after StartIndex and the length, so it can only shorten the
            // text further.
            if (!string.IsNullOrEmpty(config.Delimiter) && text.Contains(config.Delimiter))
                text = text.Substring(0, text.IndexOf(config.Delimiter, StringComparison.Ordinal));
            text = text.Trim();
            if (text.Length == 0)
                return null;
            return config.QtdeCasasDecimaisCaptura > 0 ? Decimals(text, config.QtdeCasasDecimaisCaptura) : text;
        }

        /// <summary>A number with the given decimal places; digits without a separator carry them implied ("123", 1 gives "12.3").</summary>
        private static string Decimals(string text, int casas)
        {
            decimal value;
            // Commas are read as decimal points; text that still does not parse, such as "1.234,5"
            // (which becomes "1.234.5"), is returned unchanged.
            if (!decimal.TryParse(text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out value))
                return text;
            // Without a separator the digits carry the decimals: "123" with 2 places gives "1.23".
            // With one they do not: "12,3" with 2 gives "12.30".
            if (text.IndexOfAny(new[] { '.', ',' }) < 0)
                value /= (decimal)Math.Pow(10, casas);
            return value.ToString("F" + casas, CultureInfo.InvariantCulture);
        }

        /// <summary>The samples stored in the file; an empty list when there is no file.</summary>
        public List<Amostra> DeserializeFromXml(string file)
        {
            // Opened, not tested with File.Exists: under Mono only opening follows MONO_IOMAP for the callers' @"Data\".
            // The raw buffer may hold control characters (STX, ETX), written as character references.
            try
            {
                // CheckCharacters false lets the reader accept those control-character references;
                // CloseInput closes the file together with the reader.
                using (var reader = XmlReader.Create(File.OpenRead(file), new XmlReaderSettings { CheckCharacters = false, CloseInput = true }))
                    return (List<Amostra>)Serializer.Deserialize(reader);
            }
            catch (FileNotFoundException)
            {
                // Only a missing file gives an empty list; a missing folder or unreadable XML
                // still throws.
                return new List<Amostra>();
            }
        }

        public void SerializeToXml(List<Amostra> amostras, string file)
        {
            // File.Create truncates the file, so the whole list is written anew each time.
            using (var stream = File.Create(file))
                Serializer.Serialize(stream, amostras);
        }

        /// <summary>The sample as params: its date, then one per value.</summary>
        public string GetXmlResultadoAmostra(Amostra amostra)
        {
            // The date is written as local time with no zone, e.g. 2000-01-31T14:05:00.
            var xml = new StringBuilder(Param("data", amostra.data.ToString("yyyy-MM-ddTHH:mm:ss")));
            foreach (var valor in amostra.valores)
                xml.Append(Param(valor.chave, valor.valor));
            return xml.ToString();
        }

        private static string Param(string name, string value)
        {
            // Name and value are escaped so that characters such as &, < and quotes cannot break
            // the element.
            return "<param name=\"" + SecurityElement.Escape(name) + "\">" + SecurityElement.Escape(value) + "</param>";
        }

        public string RemoveInvalidFilePathCharacters(string name, string replacement)
        {
            // Each character invalid in file names or paths on the running platform is replaced;
            // on Windows, "a/b:c" with "_" gives "a_b_c".
            foreach (var c in Path.GetInvalidFileNameChars().Union(Path.GetInvalidPathChars()))
                name = name.Replace(c.ToString(), replacement);
            return name;
        }
    }
}
