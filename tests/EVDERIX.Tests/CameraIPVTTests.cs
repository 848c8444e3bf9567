/*
 * Tests the IPVT camera module against a simulated HTTP camera that needs Basic login as admin.
 * After a config round trip with host:port in ip, one capture must return the 352 by 288 snapshot
 * at its own size, red left and blue right, fetched once with Basic credentials.
 */
using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class CameraIPVTTests
    {
        private const string Id = "{3D22E9DF-61EB-48E3-932E-091D6C28B4EB}";

        public CameraIPVTTests()
        {
            Modules.Load("Lorrara.EVDERIX.Camera.IPVT.dll");
        }

        [Fact]
        public void ConfigRoundTripsAndCaptureGetsTheSnapshotWithBasic()
        {
            ModuleInfo.AssertInfo(Id, "Biblioteca de Comunicação com Câmera IPVT", "CAMERA");

            using (var camera = new IpCamera(Modules.FreePort(), CameraImages.Jpeg(352, 288), "/snapshot.cgi", "admin", "1234"))
            {
                var ip = "127.0.0.1:" + camera.Port;
                Modules.Execute(Id, "SET_CONFIG", "device_id", "ipvt1", "ip", ip, "usuario", "admin", "senha", "1234");
                var config = Modules.Execute(Id, "GET_CONFIG", "device_id", "ipvt1");
                Assert.Equal(new[] { "ipvt1", ip, "admin", "1234" }, new[] { config["device_id"], config["ip"], config["usuario"], config["senha"] });

                var image = CameraImages.Decode(Modules.Execute(Id, "CAPTURAR_IMAGEM", "device_id", "ipvt1")["image"]);
                // No resize is expected, because the returned size equals the served snapshot's
                // size.
                Assert.Equal(new[] { 352, 288 }, new[] { image.Width, image.Height });
                Assert.True(CameraImages.IsRed(image, 0.25, 0.5) && CameraImages.IsBlue(image, 0.75, 0.5));
                Assert.Equal(new[] { "Basic admin" }, camera.Served);
            }
        }
    }
}
