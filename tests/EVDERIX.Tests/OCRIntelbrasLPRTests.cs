/*
 * Runs the LPR module against a local camera stub that requires the user ocr and the password
 * segredo and reports whatever plate it is set to. Each GET_PLACA asks the camera again, so
 * changing camera.Plate changes the answer. LER_SENSOR succeeds without the stub recording another
 * snapshot command.
 */
using Devices;
using EVDERIX.Tests.Support;
using System.Drawing;
using Xunit;

namespace EVDERIX.Tests
{
    public class OCRIntelbrasLPRTests
    {
        private const string Id = "{BAEB5EEE-E695-2510-1E05-38FB4A8C08363}";

        public OCRIntelbrasLPRTests()
        {
            Modules.Load("Lorrara.EVDERIX.OCR.IntelbrasLPR.dll");
        }

        [Fact]
        public void ConfigRoundTripsAndGetPlacaReturnsThePlateTheCameraReads()
        {
            using (var camera = new LprCamera(Modules.FreePort(), "ocr", "segredo", IntelbrasLpr.Jpeg(32, 24, Color.White), "ABC1D23"))
            {
                Assert.Contains("OCR IntelbrasLPR", IntelbrasLpr.Configure(Id, "ocr1", camera.Port, "ocr", "segredo", "0")["nome"]);

                Assert.Equal("ABC1D23", Modules.Execute(Id, "GET_PLACA", "device_id", "ocr1")["placa"]);
                camera.Plate = "XYZ9F87";
                Assert.Equal("XYZ9F87", Modules.Execute(Id, "GET_PLACA", "device_id", "ocr1")["placa"]);
                Assert.True(Modules.Execute(Id, "LER_SENSOR", "device_id", "ocr1").Success);
                // Two snapshot commands were recorded, one for each GET_PLACA; the stub recorded
                // nothing for LER_SENSOR.
                Assert.Equal(new[] { "MANUAL_SNAP\t0", "MANUAL_SNAP\t0" }, camera.Received);
            }
        }
    }
}
