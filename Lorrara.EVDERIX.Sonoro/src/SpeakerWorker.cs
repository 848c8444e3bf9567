/*
 * Provides text-to-speech output. Config holds an optional output-device description and voice
 * description; setConfig fills them from request XML, and getConfig reports them along with the
 * device name. EmitirSom renders a phrase into a temporary WAV file, plays it through the native
 * PlaySound call, and then deletes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Lorrara.EVDERIX.Lib;
using Microsoft.Win32;
using SpeechLib;

namespace Lorrara.EVDERIX.Sonoro
{
    public class SpeakerWorker : IHRFDevice
    {
        public Config Config = new Config();

        private static readonly object TmpFileLock = new object();

        /// <summary>
        /// Bit values for the native PlaySound call; only SND_SYNC is passed here, so the call
        /// returns when playback ends.
        /// </summary>
        [Flags]
        public enum PlaySoundFlags
        {
            SND_SYNC = 0x0,
            SND_ASYNC = 0x1,
            SND_NODEFAULT = 0x2,
            SND_LOOP = 0x8,
            SND_NOSTOP = 0x10,
            SND_NOWAIT = 0x00002000,
            SND_FILENAME = 0x00020000,
            SND_RESOURCE = 0x00040004,
        }

        [DllImport("winmm.DLL", EntryPoint = "PlaySound", SetLastError = true, CharSet = CharSet.Unicode, ThrowOnUnmappableChar = true)]
        private static extern bool PlaySound(string szSound, System.IntPtr hMod, PlaySoundFlags flags);

        public override void setConfig(byte[] data)
        {
            // Empty data leaves the current settings untouched; otherwise both speaker and voice
            // are replaced from the request.
            if (data.Length == 0)
            {
                return;
            }

            Config.Speaker = XMLTools.extractStringParam(data, "speaker");
            Config.Voice = XMLTools.extractStringParam(data, "voice");
        }

        public override byte[] getConfig()
        {
            var dictionary = new Dictionary<string, string>();
            dictionary["device_id"] = DeviceName;
            dictionary["speaker"] = Config.Speaker;
            dictionary["voice"] = Config.Voice;
            return XMLTools.createSuccessResponse(dictionary, null);
        }

        public void EmitirSom(IDictionary<string, string> dictionary, byte[] data)
        {
            // Locking on a shared object serializes calls on all workers, which all share the same
            // temp file path.
            lock (TmpFileLock)
            {
                string tmpFile = Path.Combine(Path.GetTempPath(), "evderix_speaker.wav");
                try
                {
                    string frase = XMLTools.extractStringParam(data, "frase");

                    var voz = new SpVoice();
                    var speechStream = new SpFileStream();
                    // Speech is rendered to a WAV file rather than straight to a device, unless a
                    // speaker is chosen below, then played from that file.
                    speechStream.Open(tmpFile, SpeechStreamFileMode.SSFMCreateForWrite);
                    voz.AudioOutputStream = speechStream;

                    if (!string.IsNullOrEmpty(Config.Speaker))
                    {
                        foreach (ISpeechObjectToken token in voz.GetAudioOutputs())
                        {
                            // Matching is exact on the whole description and ignores case. The
                            // loop does not stop at a match, so if several tokens match, the last
                            // one wins; if none matches, the default output stays.
                            if (Config.Speaker.ToUpper().Equals(token.GetDescription().ToUpper()))
                            {
                                voz.AudioOutput = (SpObjectToken)token;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(Config.Voice))
                    {
                        // Voices are chosen the same way as outputs: a case-insensitive
                        // whole-description match, the last match wins, and the default voice
                        // stays when nothing matches.
                        foreach (ISpeechObjectToken token in voz.GetVoices())
                        {
                            if (Config.Voice.ToUpper().Equals(token.GetDescription().ToUpper()))
                            {
                                voz.Voice = (SpObjectToken)token;
                            }
                        }
                    }

                    voz.Speak(frase);
                    speechStream.Close();

                    PlaySound(tmpFile, new System.IntPtr(0), PlaySoundFlags.SND_SYNC);
                    // The lock is still held during this pause, so the next call on any worker
                    // waits at least three seconds after playback ends.
                    System.Threading.Thread.Sleep(3000);

                    // This is reached only when every step above returned without throwing;
                    // otherwise the exception propagates after the finally block.
                    dictionary["sonoro"] = "OK";
                }
                finally
                {
                    // Runs after both success and failure, so a failed render or playback does not
                    // leave the file behind.
                    if (File.Exists(tmpFile))
                    {
                        File.Delete(tmpFile);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Both descriptions start as empty strings, which make EmitirSom skip the output and voice
    /// searches.
    /// </summary>
    public class Config
    {
        private string _speaker = "";
        private string _voice = "";

        public string Speaker
        {
            get { return _speaker; }
            set { _speaker = value; }
        }
        public string Voice
        {
            get { return _voice; }
            set { _voice = value; }
        }
    }
}
