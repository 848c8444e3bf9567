// Stand-in: the VID8 gate controller as 010 CancelaVID talks to it. INPUT 1 SHORT / INPUT 2 OPEN is an
// open gate, the reverse a closed one; pulsing the configured relay moves the gate to the other end.
using System;
using System.Net;
using System.Text.RegularExpressions;

namespace Devices
{
    public class Vid8Gate : HttpDevice
    {
        private readonly string user, password;

        public bool Open { get; set; }

        /// <summary>Relay pulses received, as "no=N time=T".</summary>
        public readonly System.Collections.Generic.List<string> Pulses = new System.Collections.Generic.List<string>();

        public Vid8Gate(int port, string user, string password) : base(port)
        {
            this.user = user;
            this.password = password;
        }

        /// <summary>args: port [user] [password]</summary>
        public static IDisposable Start(string[] args)
        {
            return new Vid8Gate(int.Parse(args[0]), args.Length > 1 ? args[1] : "admin", args.Length > 2 ? args[2] : "admin");
        }

        protected override void Handle(HttpListenerContext context)
        {
            var path = WebUtility.UrlDecode(context.Request.RawUrl);
            if (path.StartsWith("/iostatus.htm"))
                Reply(context, StatusPage());
            else if (path.StartsWith("/status.cgi"))
            {
                if (CheckBasic(context, user, password))
                    Reply(context, StatusPage());
            }
            else if (path.StartsWith("/set_relay.php"))
            {
                var match = Regex.Match(path, @"&no=(\d+)&time=(\d+)@([^:]*):(.*)$");
                if (match.Success && match.Groups[3].Value == user && match.Groups[4].Value == password)
                {
                    lock (Pulses) Pulses.Add("no=" + match.Groups[1].Value + " time=" + match.Groups[2].Value);
                    Open = !Open;
                }
                // The controller answers 401 to every relay command, done or not.
                Reply(context, "Unauthorized", "text/plain", 401);
            }
            else
                Reply(context, "Not Found", "text/plain", 404);
        }

        private string StatusPage()
        {
            return "<html><body><table>\n<tr>\n<th align=\"left\">INPUT 1:</th>\n" +
                   Input(1, Open) + "\n</tr>\n<tr>\n<th align=\"left\">INPUT 2:</th>\n" + Input(2, !Open) + "\n</tr>\n</table></body></html>";
        }

        private static string Input(int number, bool shorted)
        {
            return string.Format("<td><b>INPUT {0}:</b><font color=#{1}><b>{2}</b></font></td>", number,
                shorted ? "FF0000" : "0000FF", shorted ? "SHORT" : "OPEN");
        }
    }
}
