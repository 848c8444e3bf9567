using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class SonoroTests
    {
        private const string Id = "{AF4C122D-DDB5-A0C2-DE05-38FB4A8C02810}";

        public SonoroTests()
        {
            Modules.Load("Lorrara.EVDERIX.Sonoro.dll");
        }

        [Fact]
        public void SpeaksThePhraseAndPlaysIt()
        {
            // No sound device here: the PlaySound stand-in writes what it would have played to this file.
            var played = Path.Combine(Modules.WorkDir, "played.wav");
            Environment.SetEnvironmentVariable("PLAYSOUND_OUT", played);

            Modules.Execute(Id, "SET_CONFIG", "device_id", "som1", "speaker", "", "voice", "portuguese (brazil)");
            var config = Modules.Execute(Id, "GET_CONFIG", "device_id", "som1");
            Assert.Equal(new[] { "", "portuguese (brazil)" }, new[] { config["speaker"], config["voice"] });

            var reply = Modules.Execute(Id, "EMITIR_SOM", "device_id", "som1", "frase", "Veículo liberado, pode seguir");
            Assert.Equal("OK", reply["sonoro"]);
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "evderix_speaker.wav")));

            // sox measures the played WAV: over a second of sound, not silence.
            var sox = Process.Start(new ProcessStartInfo("sox", "\"" + played + "\" -n stat") { UseShellExecute = false, RedirectStandardError = true });
            var stat = sox.StandardError.ReadToEnd();
            sox.WaitForExit();
            Assert.True(double.Parse(Regex.Match(stat, @"Length \(seconds\):\s+([\d.]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) > 1, stat);
            Assert.True(double.Parse(Regex.Match(stat, @"RMS\s+amplitude:\s+([\d.]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) > 0.01, stat);
        }
    }
}
