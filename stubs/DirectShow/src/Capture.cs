// Stand-in for DirectShow's still-capture class Capture (a local webcam): camera N is the image file that the
// environment variable DSHOW_CAMERA<N> names; Click() grabs it as a bottom-up frame, as a DirectShow grabber hands it.
// A camera is held by one Capture at a time, until Dispose.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Lorrara.EVDERIX.Camera.DirectShow
{
    public class Capture : IDisposable
    {
        /// <summary>libgdiplus (Mono) reads a Format24bppRgb bitmap over caller memory as 4 bytes a pixel (BGRx), so
        /// the frame is handed in the layout that the caller's Bitmap reads.</summary>
        private static readonly PixelFormat layout = ReadsFourBytes() ? PixelFormat.Format32bppRgb : PixelFormat.Format24bppRgb;

        private static readonly System.Collections.Generic.HashSet<int> open = new System.Collections.Generic.HashSet<int>();

        private readonly string source;
        private readonly int device;

        public int Width { get; private set; }
        public int Height { get; private set; }
        public int Stride { get; private set; }

        public Capture(int device, int width, int height, short bpp, Control control)
        {
            source = Environment.GetEnvironmentVariable("DSHOW_CAMERA" + device);
            if (string.IsNullOrEmpty(source) || !File.Exists(source))
                throw new COMException("No video capture device " + device);
            lock (open)
                if (!open.Add(device))
                    throw new COMException("Video capture device " + device + " is in use");
            this.device = device;
            Width = width;
            Height = height;
            Stride = (width * Image.GetPixelFormatSize(layout) / 8 + 3) & ~3;
        }

        /// <summary>One frame at the capture size, bottom-up, in memory from CoTaskMemAlloc (the caller frees it).</summary>
        public IntPtr Click()
        {
            using (var image = Image.FromFile(source))
            using (var frame = new Bitmap(Width, Height, layout))
            {
                using (var graphics = Graphics.FromImage(frame))
                    graphics.DrawImage(image, 0, 0, Width, Height);
                frame.RotateFlip(RotateFlipType.RotateNoneFlipY);
                var bits = frame.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, frame.PixelFormat);
                var bytes = new byte[Stride * Height];
                Marshal.Copy(bits.Scan0, bytes, 0, bytes.Length);
                frame.UnlockBits(bits);
                var buffer = Marshal.AllocCoTaskMem(bytes.Length);
                Marshal.Copy(bytes, 0, buffer, bytes.Length);
                return buffer;
            }
        }

        private static bool ReadsFourBytes()
        {
            var probe = Marshal.AllocCoTaskMem(8);
            Marshal.Copy(new byte[] { 0, 0, 0, 255, 255, 255, 0, 0 }, 0, probe, 8);
            using (var bitmap = new Bitmap(2, 1, 8, PixelFormat.Format24bppRgb, probe))
            {
                bool four = bitmap.GetPixel(1, 0).R != 255;
                Marshal.FreeCoTaskMem(probe);
                return four;
            }
        }

        public void Dispose()
        {
            lock (open) open.Remove(device);
        }
    }
}
