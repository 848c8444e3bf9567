// Stand-in: the Toledo 8540 scale's web page (012), MostraPeso.shtm showing the weight on the platform.
using System;
using System.Net;

namespace Devices
{
    public class Toledo8540 : HttpDevice
    {
        /// <summary>The weight on the platform, as the display shows it.</summary>
        public string Peso { get; set; }

        public bool Estavel { get; set; }

        public Toledo8540(int port, string peso, bool estavel = true) : base(port)
        {
            Peso = peso;
            Estavel = estavel;
        }

        /// <summary>args: port weight [ESTAVEL|INSTAVEL]</summary>
        public static IDisposable Start(string[] args)
        {
            return new Toledo8540(int.Parse(args[0]), args[1], args.Length < 3 || args[2] == "ESTAVEL");
        }

        protected override void Handle(HttpListenerContext context)
        {
            if (context.Request.Url.AbsolutePath == "/MostraPeso.shtm")
                Reply(context, "<html><head><title>Toledo 8540</title></head><body>\n<p>Peso Atual ( " + (Estavel ? "ESTAVEL" : "INSTAVEL") +
                    " )</p>\n<p align=\"center\"><font size=\"7\" color=\"#000000\" face=\"Arial\"><b> " + Peso + " kg</b></font></p>\n</body></html>");
            else
                Reply(context, "Not Found", "text/plain", 404);
        }
    }
}
