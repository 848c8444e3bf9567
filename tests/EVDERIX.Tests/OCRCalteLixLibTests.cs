/*
 * Checks the OCR module by chaining it to the generic IP camera module. The camera module fetches
 * a JPEG of a random plate from a local HTTP stub, and the OCR module's GET_PLACA, given the
 * camera module id and device id, must read that plate back. It also covers an unknown module id,
 * missing camera parameters, and an engine that cannot start because TESSDATA_PREFIX points to a
 * directory that does not exist.
 */
using System;
using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class OCRCalteLixLibTests
    {
        private const string Id = "{0F94215C-F8F5-4235-A058-EA582CC7FAC7}";
        /// <summary>
        /// Id of the camera module that GET_PLACA is told to take its image from.
        /// </summary>
        private const string Camera = "{D6B41E92-DE7F-441D-AA64-0CEB7D845AD0}";

        public OCRCalteLixLibTests()
        {
            Modules.Load("Lorrara.EVDERIX.Camera.GenericIP.dll", "Lorrara.EVDERIX.OCR.CalteLixLib.dll");
        }

        [Fact]
        public void ReadsThePlateSeenByACameraModule()
        {
            ModuleInfo.AssertInfo(Id, "Biblioteca para Interface com o OCR CalteLix", "OCR");
            Assert.Equal("OK", Modules.Execute(Id, "SET_CONFIG", "device_id", "ocr1")["status"]);
            Assert.Equal("ocr1", Modules.Execute(Id, "GET_CONFIG", "device_id", "ocr1")["device_id"]);

            var plate = PlateImages.RandomPlate();
            // The stub serves the rendered plate image at /snapshot.cgi on a free local port.
            using (var camera = new IpCamera(Modules.FreePort(), PlateImages.Jpeg(plate), "/snapshot.cgi"))
            {
                Modules.Execute(Camera, "SET_CONFIG", "device_id", "cam1", "ip", "http://127.0.0.1:" + camera.Port + "/snapshot.cgi");
                Assert.Equal(plate, Modules.Execute(Id, "GET_PLACA", "moduleID", Camera, "deviceID", "cam1")["placa"]);
                // After one successful read, the stub has logged exactly one request.
                Assert.Equal(new[] { "none" }, camera.Served);

                var unknown = "{00000000-0000-0000-0000-000000000000}";
                // The unknown module id here and the call without deviceID below both fail before
                // any image request. The count of 2 at the end relies on this.
                Assert.Equal("EVDERIX Error: module not found: " + unknown, Modules.Execute(Id, "GET_PLACA", "moduleID", unknown, "deviceID", "cam1").Error);
                Assert.Equal("Parâmetros de câmera OCR não encontrados", Modules.Execute(Id, "GET_PLACA", "moduleID", Camera).Error);

                // The engine without its data files fails to start: the console prints nothing
                Environment.SetEnvironmentVariable("TESSDATA_PREFIX", "/nonexistent");
                try
                {
                    Assert.StartsWith("Problema na inicialização da aplicação leitura CalteLix", Modules.Execute(Id, "GET_PLACA", "moduleID", Camera, "deviceID", "cam1").Error);
                }
                finally
                {
                    // Cleared in finally so that later tests see the variable unset even if the
                    // assertion fails.
                    Environment.SetEnvironmentVariable("TESSDATA_PREFIX", null);
                }
                // Two requests were served: the good read and the one that reached the failing
                // engine. The two parameter errors made none.
                Assert.Equal(2, camera.Served.Count);
            }
        }
    }
}
