// Stand-in for Vlc.DotNet 1.x's WinForms player control VlcControl, for 018: Play() runs Debian's ffmpeg on the
// media's MRL and keeps the latest decoded picture; TakeSnapshot writes it, scaled, into the file the caller names.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Vlc.DotNet.Core;
using Vlc.DotNet.Core.Medias;

namespace Vlc.DotNet.Forms
{
    public class VlcControl : Control
    {
        private Process player;
        private volatile byte[] picture;

        public LocationMedia Media { get; set; }
        public float Rate { get; set; }

        public event VlcEventHandler<VlcControl, string> SnapshotTaken;

        /// <summary>True from the first decoded picture until Stop().</summary>
        public bool IsPlaying
        {
            get { return player != null && picture != null; }
        }

        /// <summary>Starts playing Media in real time; ffmpeg hands every decoded picture over as a BMP.</summary>
        public void Play()
        {
            var log = VlcContext.StartupOptions.LogOptions;
            bool debug = log.Verbosity == VlcLogVerbosities.Debug;
            var info = new ProcessStartInfo("ffmpeg", "-nostdin -loglevel " + (debug ? "debug" : "error") + " -re -i \"" +
                Media.Location.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\" -f image2pipe -c:v bmp -")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            if (log.LogInFile)
                info.EnvironmentVariables["FFREPORT"] = "file=" + Path.Combine(Path.GetTempPath(), "vlc-log.txt") + ":level=" + (debug ? 48 : 16);
            player = Process.Start(info);
            player.ErrorDataReceived += (s, e) => { if (log.ShowLoggerConsole && e.Data != null) Console.Error.WriteLine(e.Data); };
            player.BeginErrorReadLine();
            var output = player.StandardOutput.BaseStream;
            new Thread(() => Read(output)) { IsBackground = true }.Start();
        }

        private void Read(Stream output)
        {
            var header = new byte[14];
            while (Fill(output, header, 0, 14))
            {
                var bmp = new byte[BitConverter.ToInt32(header, 2)];
                Array.Copy(header, bmp, 14);
                if (!Fill(output, bmp, 14, bmp.Length - 14))
                    return;
                picture = bmp;
            }
        }

        private static bool Fill(Stream stream, byte[] buffer, int offset, int count)
        {
            for (int read; count > 0; offset += read, count -= read)
                if ((read = stream.Read(buffer, offset, count)) <= 0)
                    return false;
            return true;
        }

        /// <summary>Writes the current picture, scaled to width x height, as a JPEG, then raises SnapshotTaken.</summary>
        public void TakeSnapshot(string file, uint width, uint height)
        {
            var bmp = picture;
            if (bmp == null)
                return;
            using (var frame = new Bitmap(new MemoryStream(bmp)))
            using (var snapshot = new Bitmap(frame, (int)width, (int)height))
                snapshot.Save(file, ImageFormat.Jpeg);
            if (SnapshotTaken != null)
                SnapshotTaken(this, new VlcEventArgs<string>(file));
        }

        public void Stop()
        {
            if (player == null)
                return;
            if (!player.HasExited)
                player.Kill();
            player.Dispose();
            player = null;
            picture = null;
        }

        protected override void Dispose(bool disposing)
        {
            Stop();
            base.Dispose(disposing);
        }
    }
}
