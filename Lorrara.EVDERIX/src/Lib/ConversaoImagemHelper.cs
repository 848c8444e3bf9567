/*
 * Encodes System.Drawing images as JPEG byte arrays, either at a quality the caller gives or by
 * lowering quality until the result fits a size limit.
 */
using System.Linq;
using System.Drawing.Imaging;
using System.Drawing;
using System.IO;

namespace Lorrara.EVDERIX.Lib
{
    public class ConversaoImagemHelper
    {
        /// <summary>
        /// Size limit in bytes for CompactImage.
        /// </summary>
        private const int TAM_MAXIMO = 32000;

        public static byte[] CompactImage(Image img)
        {
            long quality = 100;
            byte[] arrayImage;

            // Quality goes 100, 90 and so on down to 10. The loop stops at the first encoding of
            // at most 32000 bytes, or after quality 10, returning that last array even if it is
            // still larger.
            do
            {
                using (var stream = new MemoryStream())
                {
                    var encParams = new EncoderParameter(Encoder.Quality, quality);
                    var codec = ConversaoImagemHelper.GetEncoderInfo("image/jpeg");

                    var encParams2 = new EncoderParameters(1);
                    encParams2.Param[0] = encParams;
                    img.Save(stream, codec, encParams2);

                    arrayImage = stream.ToArray();

                    encParams.Dispose();
                    encParams2.Dispose();

                    quality -= 10;
                }

            } while (arrayImage.Length > TAM_MAXIMO && quality > 0);

            return arrayImage;
        }

        public static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            // Returns null when no installed encoder has exactly this MIME type.
            return ImageCodecInfo.GetImageEncoders().FirstOrDefault(t => t.MimeType == mimeType);
        }

        /// <summary>
        /// Encodes once at the caller's quality, with no size check.
        /// </summary>
        public static byte[] GetArrayImage(Image img, long quality)
        {
            byte[] arrayImage;

            using (var stream = new MemoryStream())
            {
                var encParams = new EncoderParameter(Encoder.Quality, quality);

                var encParams2 = new EncoderParameters(1);
                encParams2.Param[0] = encParams;

                var codec = ConversaoImagemHelper.GetEncoderInfo("image/jpeg");

                img.Save(stream, codec, encParams2);

                encParams.Dispose();
                encParams2.Dispose();

                arrayImage = stream.ToArray();
            }

            return arrayImage;
        }
    }
}
