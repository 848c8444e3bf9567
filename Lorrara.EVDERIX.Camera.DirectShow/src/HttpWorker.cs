using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lorrara.EVDERIX.Lib;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;


namespace Lorrara.EVDERIX.Camera.DirectShow
{
    /// <summary>
    /// Takes one still per call by opening and closing the camera each time.
    /// </summary>
    public class HttpWorker : IHRFDevice
    {
        /// <summary>
        /// Requested capture size: 320x240 at 24 bits per pixel.
        /// </summary>
        private const int VIDEOWIDTH = 320;
        private const int VIDEOHEIGHT = 240;
        private const int VIDEOBITSPERPIXEL = 24;

        public Config Config = new Config();

        public void CapturaImagem(IDictionary<string, string> dictionary)
        {
            IntPtr memoryBuffer = IntPtr.Zero;
            // The preview control is never shown; it exists only to satisfy the Capture
            // constructor.
            System.Windows.Forms.PictureBox preview = new System.Windows.Forms.PictureBox();
            Capture capture = new Capture(Config.VideoDevice,
                                            VIDEOWIDTH,
                                            VIDEOHEIGHT,
                                            VIDEOBITSPERPIXEL,
                                            preview);
            Bitmap bitmap = null;

            // From here on the finally block releases the camera, even when the click or the
            // bitmap throws.
            try
            {
                // memoryBuffer was just set to zero, so this block never runs.
                if (memoryBuffer != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(memoryBuffer);
                    memoryBuffer = IntPtr.Zero;
                }
                memoryBuffer = capture.Click();
                // The Bitmap wraps the unmanaged buffer without copying, so the buffer must stay alive
                // until Save returns.
                bitmap = new Bitmap(capture.Width,
                                            capture.Height,
                                            capture.Stride,
                                            PixelFormat.Format24bppRgb,
                                            memoryBuffer);


                // Rotating by 180 degrees and flipping on X leaves a vertical flip, which turns the
                // bottom-up frame upright.
                bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);

                using (MemoryStream stream = new MemoryStream())
                {
                    // JPEG quality 70 on the 0-100 scale.
                    long quality = 70L;
                    EncoderParameter myEncoderParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);

                    ImageCodecInfo myImageCodecInfo = ConversaoImagemHelper.GetEncoderInfo("image/jpeg");
                    EncoderParameters myEncoderParameters = new EncoderParameters(1);
                    myEncoderParameters.Param[0] = myEncoderParameter;

                    bitmap.Save(stream, myImageCodecInfo, myEncoderParameters);
                    dictionary["image"] = Convert.ToBase64String(stream.ToArray());
                }
            }
            finally
            {
                // Each cleanup step is isolated so a failing Dispose still lets the buffer be
                // freed.
                try
                {
                    if (bitmap != null)
                    {
                        bitmap.Dispose();
                    }
                    capture.Dispose();
                }
                catch { }

                try
                {
                    if (memoryBuffer != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(memoryBuffer);
                        memoryBuffer = IntPtr.Zero;
                    }
                }
                catch { }

            }
        }

        public override void setConfig(byte[] data)
        {
            // An empty body leaves the current camera index unchanged.
            if (data.Length > 0)
            {
                // The camera index is read from the "ip" parameter.
                Config.VideoDevice = XMLTools.extractIntParam(data, "ip");
            }
        }

        public override byte[] getConfig()
        {
            IDictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary["device_id"] = DeviceName;
            // Sent back under "ip", matching the key setConfig reads.
            dictionary["ip"] = Config.VideoDevice.ToString();
            return XMLTools.createSuccessResponse(dictionary);
        }
    }
}
