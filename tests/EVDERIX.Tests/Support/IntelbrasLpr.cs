using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace EVDERIX.Tests.Support
{
    /// <summary>Pictures for the LPR camera stand-in, and the configuration shared by the LPR modules.</summary>
    public static class IntelbrasLpr
    {
        /// <summary>SET_CONFIG then GET_CONFIG round trip of an LPR module (036's keys); returns its GET_INFO reply.</summary>
        public static Reply Configure(string moduleId, string device, int port, string user, string password, string canal)
        {
            var settings = new[] { "ip", "127.0.0.1", "porta", port.ToString(), "usuario", user, "senha", password, "canal", canal };
            Assert.Equal("OK", Modules.Execute(moduleId, "SET_CONFIG", new[] { "device_id", device }.Concat(settings).ToArray())["status"]);
            var config = Modules.Execute(moduleId, "GET_CONFIG", "device_id", device);
            for (int i = 0; i < settings.Length; i += 2)
                Assert.Equal(settings[i + 1], config[settings[i]]);
            var info = Modules.Execute(moduleId, "GET_INFO", "device_id", device);
            Assert.Equal(moduleId, info["id"]);
            return info;
        }

        /// <summary>A JPEG of this size in one colour.</summary>
        public static byte[] Jpeg(int width, int height, Color color)
        {
            using (var bitmap = new Bitmap(width, height))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var stream = new MemoryStream())
            {
                graphics.Clear(color);
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }
    }
}
