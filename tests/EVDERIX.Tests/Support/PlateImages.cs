using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace EVDERIX.Tests.Support
{
    /// <summary>Plate pictures drawn at run time for the CalteLix engine stand-in, and runs of 058's console.</summary>
    public static class PlateImages
    {
        // Letters and digits that a clear font keeps apart (no I/1, O/0/Q, J, 9)
        private const string Letters = "ABCDEFGHKLMNPRSTUVWXYZ", Digits = "2345678";
        private static readonly Random random = new Random();

        /// <summary>A plate of three letters, a digit, a letter or a digit, and two digits.</summary>
        public static string RandomPlate()
        {
            Func<string, char> pick = set => set[random.Next(set.Length)];
            return "" + pick(Letters) + pick(Letters) + pick(Letters) + pick(Digits) + pick(random.Next(2) == 0 ? Letters : Digits) + pick(Digits) + pick(Digits);
        }

        /// <summary>A JPEG of the plate text, black on white in a large bold font (none for a blank picture).</summary>
        public static byte[] Jpeg(string plate)
        {
            using (var bitmap = new Bitmap(240, 80))
            using (var stream = new MemoryStream())
            {
                using (var graphics = Graphics.FromImage(bitmap))
                using (var font = new Font("DejaVu Sans Mono", 40, FontStyle.Bold, GraphicsUnit.Pixel))
                {
                    graphics.Clear(Color.White);
                    graphics.DrawString(plate, font, Brushes.Black, 20, 20);
                }
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }

        /// <summary>Runs CalteLixConsole.exe from out/EVDERIX/Lib: its output and its exit code.</summary>
        public static string[] Console(string arguments)
        {
            var process = Process.Start(new ProcessStartInfo(Path.Combine(Modules.Lib, "CalteLixConsole.exe"), arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            var output = process.StandardOutput.ReadToEnd().Trim();
            process.WaitForExit();
            return new[] { output, process.ExitCode.ToString() };
        }
    }
}
