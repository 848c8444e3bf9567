// Stand-in: the Intelbras LPR camera of 016, 035 and 019. Through the NetSDK stand-in a MANUAL_SNAP sends back its
// current picture and plate (given at start or set by a test); on the same port's HTTP side it takes 019's
// configManager.cgi setConfig of AlarmOut[0].Mode (Basic credentials), the output that drives the gate.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Devices
{
    public class LprCamera : NetSdkDevice
    {
        /// <summary>The JPEG the camera sees now.</summary>
        public byte[] Image { get; set; }

        /// <summary>The plate the camera reads now.</summary>
        public string Plate { get; set; }

        /// <summary>Every mode set on alarm output 0, in order; the last one is the output's state.</summary>
        public readonly List<int> AlarmOut = new List<int>();

        public LprCamera(int port, string user, string password, byte[] image, string plate) : base(port, user, password)
        {
            Image = image;
            Plate = plate;
        }

        /// <summary>args: port user password image.jpg plate</summary>
        public static IDisposable Start(string[] args)
        {
            return new LprCamera(int.Parse(args[0]), args[1], args[2], File.ReadAllBytes(args[3]), args[4]);
        }

        protected override bool Command(Connection connection, string[] fields)
        {
            if (fields[0] != "MANUAL_SNAP")
                return false;
            connection.Send("OK");
            connection.Send(string.Join("\t", "EVENT", "SNAP", fields[1], DateTime.UtcNow.ToString("yyyyMMddHHmmss"), Plate, Convert.ToBase64String(Image)));
            return true;
        }

        protected override void ServeHttp(string requestLine, StreamReader reader, Stream stream)
        {
            string line, authorization = null;
            while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                if (line.StartsWith("Authorization: Basic "))
                    authorization = Encoding.UTF8.GetString(Convert.FromBase64String(line.Substring(21)));
            var match = Regex.Match(Uri.UnescapeDataString(requestLine), @"^GET /cgi-bin/configManager\.cgi\?action=setConfig&AlarmOut\[0\]\.Mode=(\d)");
            if (authorization != User + ":" + Password)
                HttpReply(stream, 401, "Unauthorized", "WWW-Authenticate: Basic realm=\"camera\"\r\n");
            else if (!match.Success)
                HttpReply(stream, 400, "Error");
            else
            {
                lock (AlarmOut) AlarmOut.Add(int.Parse(match.Groups[1].Value));
                HttpReply(stream, 200, "OK");
            }
        }
    }
}
