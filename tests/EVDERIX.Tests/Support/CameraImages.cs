using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace EVDERIX.Tests.Support
{
    /// <summary>Snapshots for the camera stand-ins, and the images the camera modules return.</summary>
    public static class CameraImages
    {
        /// <summary>A JPEG, left half red and right half blue, with a band of random pixels at the bottom when noisy.</summary>
        public static byte[] Jpeg(int width, int height, bool noisy = false)
        {
            using (var bitmap = new Bitmap(width, height))
            using (var stream = new MemoryStream())
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.FillRectangle(Brushes.Red, 0, 0, width / 2, height);
                    graphics.FillRectangle(Brushes.Blue, width / 2, 0, width - width / 2, height);
                }
                var random = new Random(width * height);
                if (noisy)
                    for (int y = height * 3 / 4; y < height; y++)
                        for (int x = 0; x < width; x++)
                            bitmap.SetPixel(x, y, Color.FromArgb(random.Next(256), random.Next(256), random.Next(256)));
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }

        /// <summary>Decodes the base64 "image" of a reply; it must be a JPEG.</summary>
        public static Bitmap Decode(string base64)
        {
            var image = new Bitmap(new MemoryStream(Convert.FromBase64String(base64)));
            Xunit.Assert.Equal(ImageFormat.Jpeg.Guid, image.RawFormat.Guid);
            return image;
        }

        /// <summary>True when the pixel at the given fraction of width and height is mostly red (or blue).</summary>
        public static bool IsRed(Bitmap image, double fx, double fy)
        {
            var c = image.GetPixel((int)(image.Width * fx), (int)(image.Height * fy));
            return c.R > 180 && c.B < 80;
        }

        public static bool IsBlue(Bitmap image, double fx, double fy)
        {
            var c = image.GetPixel((int)(image.Width * fx), (int)(image.Height * fy));
            return c.B > 180 && c.R < 80;
        }
    }
}
