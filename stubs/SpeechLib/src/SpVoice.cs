// Stand-in for SAPI 5's SpeechLib (SpVoice, SpFileStream, object tokens), for 052: the voices are espeak-ng's,
// the audio outputs are the ALSA sound cards, and Speak renders the text with espeak-ng into the open file stream.
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace SpeechLib
{
    public enum SpeechStreamFileMode { SSFMCreateForWrite }

    public interface ISpeechObjectToken
    {
        string GetDescription();
    }

    /// <summary>A voice (Id is an espeak-ng voice name) or an audio output (Id is an ALSA card number).</summary>
    public class SpObjectToken : ISpeechObjectToken
    {
        public SpObjectToken(string id, string description)
        {
            Id = id;
            Description = description;
        }

        public string Id { get; private set; }
        public string Description { get; private set; }

        public string GetDescription()
        {
            return Description;
        }
    }

    /// <summary>A WAV file that speech is rendered into.</summary>
    public class SpFileStream
    {
        public string FileName { get; private set; }

        public void Open(string fileName, SpeechStreamFileMode fileMode)
        {
            FileName = fileName;
            File.Create(fileName).Dispose();
        }

        public void Close()
        {
            FileName = null;
        }
    }

    public class SpVoice
    {
        /// <summary>Where Speak renders to; without one, espeak-ng plays on the default sound device.</summary>
        public SpFileStream AudioOutputStream { get; set; }
        public SpObjectToken Voice { get; set; }

        /// <summary>A sound card: setting one drops AudioOutputStream, so Speak plays on that card (ALSA_CARD).</summary>
        public SpObjectToken AudioOutput
        {
            get { return audioOutput; }
            set { audioOutput = value; AudioOutputStream = null; }
        }
        private SpObjectToken audioOutput;

        /// <summary>espeak-ng's voices: description = the voice's name, id = its language.</summary>
        public SpObjectToken[] GetVoices()
        {
            return Run("--voices", null).Split('\n').Skip(1)
                .Select(line => line.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
                .Where(f => f.Length >= 4).Select(f => new SpObjectToken(f[1], f[3].Replace('_', ' '))).ToArray();
        }

        /// <summary>The sound cards of /proc/asound/cards (" N [id]: driver - name"): description = name.</summary>
        public SpObjectToken[] GetAudioOutputs()
        {
            if (!File.Exists("/proc/asound/cards"))
                return new SpObjectToken[0];
            return File.ReadAllLines("/proc/asound/cards").Where(l => l.Contains("]: ") && l.Contains(" - "))
                .Select(l => new SpObjectToken(l.Trim().Split(' ')[0], l.Substring(l.IndexOf(" - ") + 3).Trim())).ToArray();
        }

        public void Speak(string text)
        {
            var arguments = "--stdin" + (Voice != null ? " -v " + Voice.Id : "") +
                (AudioOutputStream != null ? " -w \"" + AudioOutputStream.FileName + "\"" : "");
            Run(arguments, text ?? "", AudioOutput != null ? AudioOutput.Id : null);
        }

        private static string Run(string arguments, string input, string card = null)
        {
            var info = new ProcessStartInfo("espeak-ng", arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            if (card != null)
                info.EnvironmentVariables["ALSA_CARD"] = card;
            using (var process = Process.Start(info))
            {
                var bytes = Encoding.UTF8.GetBytes(input ?? "");
                process.StandardInput.BaseStream.Write(bytes, 0, bytes.Length);
                process.StandardInput.Close();
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new IOException("espeak-ng: " + error.Result.Trim());
                return output;
            }
        }
    }
}
