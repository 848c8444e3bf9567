/*
 * Tests the SNC camera module against two simulated HTTP cameras serving /oneshotimage1, one
 * needing Basic login and one open. It checks the config round trip and that captures are scaled
 * down with aspect ratio kept. It also checks the plain request to the open camera and the error
 * text when nothing listens.
 */
using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class CameraSonySNCTests
    {
        private const string Id = "{1ECB14BC-A18A-419B-90C3-866EF8A5AD92}";

        public CameraSonySNCTests()
        {
            Modules.Load("Lorrara.EVDERIX.Camera.Sony.SNC.dll");
        }

        [Fact]
        public void ConfigRoundTripsAndCaptureResizesTheCamerasImage()
        {
            ModuleInfo.AssertInfo(Id, "Biblioteca de Comunicação com Câmera Sony SNC", "CAMERA");

            using (var secured = new IpCamera(Modules.FreePort(), CameraImages.Jpeg(640, 480), "/oneshotimage1", "op", "segredo"))
            using (var open = new IpCamera(Modules.FreePort(), CameraImages.Jpeg(400, 800), "/oneshotimage1"))
            {
                var ip = "127.0.0.1:" + secured.Port;
                Assert.Equal("OK", Modules.Execute(Id, "SET_CONFIG", "device_id", "sony1", "ip", ip, "usuario", "op", "senha", "segredo")["status"]);
                var config = Modules.Execute(Id, "GET_CONFIG", "device_id", "sony1");
                Assert.Equal(new[] { "sony1", ip, "op", "segredo" }, new[] { config["device_id"], config["ip"], config["usuario"], config["senha"] });

                var image = CameraImages.Decode(Modules.Execute(Id, "CAPTURAR_IMAGEM", "device_id", "sony1")["image"]);
                // 640x480 fits a 300 by 240 box by width: 300 / 640 = 0.46875, and 480 × 0.46875 =
                // 225.
                Assert.Equal(new[] { 300, 225 }, new[] { image.Width, image.Height });
                Assert.True(CameraImages.IsRed(image, 0.25, 0.5) && CameraImages.IsBlue(image, 0.75, 0.5));
                Assert.Equal(new[] { "Basic op" }, secured.Served);

                // This SET_CONFIG passes only ip, with no usuario or senha.
                Modules.Execute(Id, "SET_CONFIG", "device_id", "sony1", "ip", "127.0.0.1:" + open.Port);
                image = CameraImages.Decode(Modules.Execute(Id, "CAPTURAR_IMAGEM", "device_id", "sony1")["image"]);
                // 400x800 fits the same box by height: 240 / 800 = 0.3, and 400 × 0.3 = 120.
                Assert.Equal(new[] { 120, 240 }, new[] { image.Width, image.Height });
                // One plain GET of the snapshot path reaches the open camera.
                Assert.Equal(new[] { "GET /oneshotimage1" }, open.Requests);

                Modules.Execute(Id, "SET_CONFIG", "device_id", "sony1", "ip", "127.0.0.1:" + Modules.FreePort());
                // A fresh free port has no listener, so capture returns this message as the error.
                Assert.Equal("Não foi possível capturar imagem.", Modules.Execute(Id, "CAPTURAR_IMAGEM", "device_id", "sony1").Error);
            }
        }
    }
}
