using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class CameraDirectShowTests
    {
        private const string Id = "{4C9540C5-4AE7-4FD4-9A47-DD67579D7F4B}";

        public CameraDirectShowTests()
        {
            Modules.Load("Lorrara.EVDERIX.Camera.DirectShow.dll");
        }

        [Fact]
        public void CapturesTheCamerasFrameUprightOrErrorsWithoutCamera()
        {
            ModuleInfo.AssertInfo(Id, "Biblioteca de Comunicação com Direct Show .Net Library", "CAMERA");

            // Camera 1 sees a picture red on top, blue below.
            var picture = Path.Combine(Modules.WorkDir, "dshow1.png");
            using (var bitmap = new Bitmap(640, 480))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.Blue);
                    graphics.FillRectangle(Brushes.Red, 0, 0, 640, 240);
                }
                bitmap.Save(picture, ImageFormat.Png);
            }
            Environment.SetEnvironmentVariable("DSHOW_CAMERA1", picture);

            Modules.Execute(Id, "SET_CONFIG", "device_id", "webcam", "ip", "1");
            var config = Modules.Execute(Id, "GET_CONFIG", "device_id", "webcam");
            Assert.Equal(new[] { "webcam", "1" }, new[] { config["device_id"], config["ip"] });

            var image = CameraImages.Decode(Modules.Execute(Id, "CAPTURAR_IMAGEM", "device_id", "webcam")["image"]);
            Assert.Equal(new[] { 320, 240 }, new[] { image.Width, image.Height });
            Assert.True(CameraImages.IsRed(image, 0.5, 0.25) && CameraImages.IsBlue(image, 0.5, 0.75));

            // A camera that gives no frame fails the capture and is still released for the next one.
            var broken = Path.Combine(Modules.WorkDir, "dshow3.png");
            File.WriteAllText(broken, "no frame");
            Environment.SetEnvironmentVariable("DSHOW_CAMERA3", broken);
            Modules.Execute(Id, "SET_CONFIG", "device_id", "webcam", "ip", "3");
            Assert.NotNull(Modules.Execute(Id, "CAPTURAR_IMAGEM", "device_id", "webcam").Error);
            File.Copy(picture, broken, true);
            Assert.True(Modules.Execute(Id, "CAPTURAR_IMAGEM", "device_id", "webcam").Success);

            Modules.Execute(Id, "SET_CONFIG", "device_id", "webcam", "ip", "2");
            var reply = Modules.Execute(Id, "CAPTURAR_IMAGEM", "device_id", "webcam");
            Assert.Equal("No video capture device 2", reply.Error);
        }
    }
}
