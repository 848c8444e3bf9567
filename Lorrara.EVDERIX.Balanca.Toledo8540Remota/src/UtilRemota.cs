using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;

namespace Lorrara.EVDERIX.Balanca.Toledo8540Remota
{
    /// <summary>
    /// The scale's ticket frames and the daily ticket files. A frame is STX, controle (6 digits, echoed in the
    /// ACK), cod_balanca (2), nr_ticket (6), autent (4), dt_ticket ddMMyyHHmm (10), peso (7), ETX.
    /// </summary>
    public static class UtilRemota
    {
        public const string NM_FILE_DATE = "EVDERIX_BalancaRemota_Tickets_{1}_{0}.xml";
        private static readonly Regex Frame = new Regex(@"^\x02(\d{6})(\d{2})(\d{6})(\d{4})(\d{10})(\d{7})\x03");
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(List<Ticket>));

        /// <summary>The ticket the frame carries; null when the text is not a ticket frame.</summary>
        public static Ticket ConvertStringToTicket(string buffer)
        {
            var match = Frame.Match(buffer ?? "");
            if (!match.Success)
                return null;
            using (var md5 = MD5.Create())
                return new Ticket
                {
                    Buffer = match.Value,
                    Md5 = string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(match.Value)).Select(b => b.ToString("x2"))),
                    Data = DateTime.Now,
                    Controle = int.Parse(match.Groups[1].Value),
                    CodigoBalanca = int.Parse(match.Groups[2].Value),
                    NumeroTicket = int.Parse(match.Groups[3].Value),
                    Autenticidade = int.Parse(match.Groups[4].Value),
                    DataTicket = match.Groups[5].Value,
                    Peso = long.Parse(match.Groups[6].Value)
                };
        }

        /// <summary>The ticket file of the device for the day dias days ago, in the Data folder.</summary>
        public static string GetFileName(string deviceName, int dias)
        {
            Directory.CreateDirectory("Data");
            var name = string.Format(NM_FILE_DATE, DateTime.Now.AddDays(-dias).ToString("ddMMyyyy"), deviceName);
            return Path.Combine("Data", string.Concat(name.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c)));
        }

        /// <summary>The tickets stored in the file; an empty list when there is no file.</summary>
        public static List<Ticket> DeserializeFromXml(string file)
        {
            if (!File.Exists(file))
                return new List<Ticket>();
            // The raw buffer may hold control characters (STX, ETX), written as character references.
            using (var reader = XmlReader.Create(File.OpenRead(file), new XmlReaderSettings { CheckCharacters = false, CloseInput = true }))
                return (List<Ticket>)Serializer.Deserialize(reader);
        }

        public static void SerializeToXml(List<Ticket> tickets, string file)
        {
            using (var stream = File.Create(file))
                Serializer.Serialize(stream, tickets);
        }

        /// <summary>The ticket as params named like its stored elements.</summary>
        public static string GetXmlResultado(Ticket ticket)
        {
            var values = new Dictionary<string, object>
            {
                { "controle", ticket.Controle }, { "cod_balanca", ticket.CodigoBalanca }, { "nr_ticket", ticket.NumeroTicket },
                { "autent", ticket.Autenticidade }, { "dt_ticket", ticket.DataTicket }, { "peso", ticket.Peso },
                { "date", ticket.Data.ToString("yyyy-MM-ddTHH:mm:ss") }
            };
            return string.Concat(values.Select(v => "<param name=\"" + v.Key + "\">" + SecurityElement.Escape(Convert.ToString(v.Value)) + "</param>"));
        }
    }
}
