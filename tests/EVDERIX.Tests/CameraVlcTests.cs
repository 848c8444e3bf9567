/*
 * Tests the stream-snapshot module against a simulated HTTP camera serving a 1600 by 1200 JPEG,
 * left red and right blue, at /video.jpg. The config round trip reads original back as 0 when it
 * was not sent. A capture at 320 by 240 is resized and kept within 32000 bytes. With original 1
 * and an 800 by 600 target, the image keeps that size but goes over 32000 bytes.
 */
using System;
using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class CameraVlcTests
    {
        private const string Id = "{6DDEDE9C-F311-4781-808F-C4ACEA05A257}";

        public CameraVlcTests()
        {
            Modules.Load("Lorrara.EVDERIX.Camera.Vlc.dll");
        }

        [Fact]
        public void SnapshotsTheStreamResizedAndCompactedOrOriginal()
        {
            ModuleInfo.AssertInfo(Id, "Biblioteca de Comunicação com VLC Media Player", "CAMERA");

            using (var camera = new IpCamera(Modules.FreePort(), CameraImages.Jpeg(1600, 1200, true), "/video.jpg"))
            {
                var mrl = "http://127.0.0.1:" + camera.Port + "/video.jpg";
                // tempo_espera 0 is stored as given, while original is not sent and reads back as
                // 0.
                Modules.Execute(Id, "SET_CONFIG", "device_id", "vlc1", "ip", mrl, "altura", "240", "largura", "320", "tempo_espera", "0");
                var config = Modules.Execute(Id, "GET_CONFIG", "device_id", "vlc1");
                Assert.Equal(new[] { mrl, "240", "320", "0", "0" },
                    new[] { config["ip"], config["altura"], config["largura"], config["tempo_espera"], config["original"] });

                var reply = Modules.Execute(Id, "CAPTURAR_IMAGEM", "device_id", "vlc1")["image"];
                var image = CameraImages.Decode(reply);
                Assert.Equal(new[] { 320, 240 }, new[] { image.Width, image.Height });
                // Red at the left quarter and blue at the right three quarters shows the whole
                // frame was scaled, not cropped.
                Assert.True(CameraImages.IsRed(image, 0.25, 0.3) && CameraImages.IsBlue(image, 0.75, 0.3));
                Assert.True(Convert.FromBase64String(reply).Length <= 32000);
                // The test asserts only that the camera served something, not how many requests
                // were made.
                Assert.NotEmpty(camera.Served);

                Modules.Execute(Id, "SET_CONFIG", "device_id", "vlc1", "ip", mrl, "altura", "600", "largura", "800", "original", "1");
                reply = Modules.Execute(Id, "CAPTURAR_IMAGEM", "device_id", "vlc1")["image"];
                image = CameraImages.Decode(reply);
                // Unlike the generic IP module, original 1 here still applies altura and largura;
                // what changes is the payload, now over 32000 bytes.
                Assert.Equal(new[] { 800, 600 }, new[] { image.Width, image.Height });
                Assert.True(Convert.FromBase64String(reply).Length > 32000);
            }
        }
    }
}
