/*
 * Tests the generic IP-camera module against two simulated HTTP cameras serving the same 1600 by
 * 1200 JPEG, left half red and right half blue. One camera uses Basic login and the other Digest.
 * After a config round trip, it captures cropped and resized, uncut with and without
 * tamanhoOriginal, through Digest with resizing, and with original 1. Each capture checks image
 * size, colours and payload size, and each camera checks the login it saw.
 */
using System;
using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class CameraGenericIPTests
    {
        private const string Id = "{D6B41E92-DE7F-441D-AA64-0CEB7D845AD0}";

        public CameraGenericIPTests()
        {
            Modules.Load("Lorrara.EVDERIX.Camera.GenericIP.dll");
        }

        [Fact]
        public void CapturesWithBasicOrDigestCroppedAndCompactedOrOriginal()
        {
            ModuleInfo.AssertInfo(Id, "Biblioteca de Comunicação Gênerica com Câmeras IP", "CAMERA");

            var snapshot = CameraImages.Jpeg(1600, 1200, true);
            using (var basic = new IpCamera(Modules.FreePort(), snapshot, "/snapshot.cgi", "op", "segredo"))
            using (var digest = new IpCamera(Modules.FreePort(), snapshot, "/cgi-bin/snap.jpg", "op", "segredo", true))
            {
                var url = "http://127.0.0.1:" + basic.Port + "/snapshot.cgi";
                // cortar reads as x;y;width;height, here the right half starting at x 800 and
                // spanning the full height.
                Modules.Execute(Id, "SET_CONFIG", "device_id", "ip1", "ip", url, "usuario", "op", "senha", "segredo", "altura", "240", "largura", "320", "qualidade", "80", "cortar", "800;0;800;1200");
                var config = Modules.Execute(Id, "GET_CONFIG", "device_id", "ip1");
                Assert.Equal(new[] { url, "op", "segredo", "240", "320", "80", "800;0;800;1200", "0" },
                    new[] { config["ip"], config["usuario"], config["senha"], config["altura"], config["largura"], config["qualidade"], config["cortar"], config["original"] });

                // The right half, 800x1200, fitted into 320x240 by its height.
                var reply = Modules.Execute(Id, "CAPTURAR_IMAGEM", "device_id", "ip1")["image"];
                var image = CameraImages.Decode(reply);
                // Fitting by height gives a factor of 240 / 1200 = 0.2, so the width is 800 × 0.2
                // = 160.
                Assert.Equal(new[] { 160, 240 }, new[] { image.Width, image.Height });
                Assert.True(CameraImages.IsBlue(image, 0.5, 0.3));
                // Captured output stays within 32000 bytes of JPEG unless original is set.
                Assert.True(Convert.FromBase64String(reply).Length <= 32000, "len " + Convert.FromBase64String(reply).Length);
                // Served holds the scheme and user of each request, and a single entry means one
                // fetch.
                Assert.Equal(new[] { "Basic op" }, basic.Served);

                // Uncut and unresized: compacted (quality lowered), unless the request asks tamanhoOriginal (as 037 does)
                Modules.Execute(Id, "SET_CONFIG", "device_id", "ip1", "ip", url, "usuario", "op", "senha", "segredo");
                // Without cortar, altura and largura the image keeps its size and is only
                // recompressed.
                var compacted = Convert.FromBase64String(Modules.Execute(Id, "CAPTURAR_IMAGEM", "device_id", "ip1")["image"]).Length;
                var full = Convert.FromBase64String(Modules.Execute(Id, "CAPTURAR_IMAGEM", "device_id", "ip1", "tamanhoOriginal", "true")["image"]).Length;
                // Being more than four times larger shows that tamanhoOriginal skips the quality
                // reduction.
                Assert.True(full > 4 * compacted, compacted + " " + full);

                // The Digest: prefix on usuario selects Digest login, and the digest camera
                // records it as Digest op.
                Modules.Execute(Id, "SET_CONFIG", "device_id", "ip1", "ip", "http://127.0.0.1:" + digest.Port + "/cgi-bin/snap.jpg", "usuario", "Digest:op", "senha", "segredo", "altura", "240", "largura", "320");
                reply = Modules.Execute(Id, "CAPTURAR_IMAGEM", "device_id", "ip1")["image"];
                image = CameraImages.Decode(reply);
                // 1600x1200 and 320x240 share the 4:3 ratio, so the whole frame shrinks by a
                // factor of 5 in each direction.
                Assert.Equal(new[] { 320, 240 }, new[] { image.Width, image.Height });
                Assert.True(CameraImages.IsRed(image, 0.25, 0.3) && CameraImages.IsBlue(image, 0.75, 0.3));
                Assert.True(Convert.FromBase64String(reply).Length <= 32000, "len " + Convert.FromBase64String(reply).Length);
                Assert.Equal(new[] { "Digest op" }, digest.Served);

                // With original 1 the image comes back at the camera's full 1600x1200, with
                // neither cortar nor the target size applied, and over 32000 bytes.
                Modules.Execute(Id, "SET_CONFIG", "device_id", "ip1", "ip", url, "usuario", "op", "senha", "segredo", "altura", "240", "largura", "320", "cortar", "800;0;800;1200", "original", "1");
                reply = Modules.Execute(Id, "CAPTURAR_IMAGEM", "device_id", "ip1")["image"];
                image = CameraImages.Decode(reply);
                Assert.Equal(new[] { 1600, 1200 }, new[] { image.Width, image.Height });
                Assert.True(CameraImages.IsRed(image, 0.25, 0.3));
                Assert.True(Convert.FromBase64String(reply).Length > 32000, "len " + Convert.FromBase64String(reply).Length);
            }
        }
    }
}
