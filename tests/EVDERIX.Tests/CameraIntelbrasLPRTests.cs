/*
 * Tests the LPR camera module against a simulated device holding a 96 by 64 blue JPEG and a plate.
 * Configuration goes through the IntelbrasLpr helper. A capture must return that picture and send
 * one manual snapshot for channel 1. With nothing on the port, both SET_CONFIG and capture report
 * NET_NETWORK_ERROR.
 */
using Devices;
using EVDERIX.Tests.Support;
using System;
using System.Drawing;
using System.IO;
using Xunit;

namespace EVDERIX.Tests
{
    public class CameraIntelbrasLPRTests
    {
        private const string Id = "{BB021EA8-85CC-D3D7-BE05-38FB4A8C049F4}";

        public CameraIntelbrasLPRTests()
        {
            Modules.Load("Lorrara.EVDERIX.Camera.IntelbrasLPR.dll");
        }

        [Fact]
        public void ConfigRoundTripsAndCaptureReturnsTheCameraPicture()
        {
            using (var camera = new LprCamera(Modules.FreePort(), "admin", "segredo", IntelbrasLpr.Jpeg(96, 64, Color.Blue), "ABC1D23"))
            {
                Assert.Equal("CAMERA", IntelbrasLpr.Configure(Id, "lpr1", camera.Port, "admin", "segredo", "1")["deviceType"]);

                using (var image = new Bitmap(new MemoryStream(Convert.FromBase64String(Modules.Execute(Id, "CAPTURAR_IMAGEM", "device_id", "lpr1")["image"]))))
                {
                    Assert.Equal(new Size(96, 64), image.Size);
                    // The centre pixel, 48,32, must stay strongly blue with little red after the
                    // JPEG round trip.
                    Assert.True(image.GetPixel(48, 32).B > 200 && image.GetPixel(48, 32).R < 50);
                }
                // The trailing 1 is the channel value passed to Configure.
                Assert.Equal(new[] { "MANUAL_SNAP\t1" }, camera.Received);
            }

            var noDevice = Modules.Execute(Id, "SET_CONFIG", "device_id", "lpr2", "ip", "127.0.0.1", "porta", Modules.FreePort().ToString(), "usuario", "admin", "senha", "x", "canal", "0");
            Assert.Contains("NET_NETWORK_ERROR", noDevice.Error);
            Assert.Contains("NET_NETWORK_ERROR", Modules.Execute(Id, "CAPTURAR_IMAGEM", "device_id", "lpr2").Error);
        }
    }
}
