/*
 * Starts the service with chosen module DLLs and checks it through SOAP, REST and JSON. The tests
 * cover module listing, running actions and their errors, authentication that turns on with the
 * first user, and removing a device from config.xml. They also cover query decoding, SET_CONFIG
 * still answering after camera captures, and the image page. Each test starts its own service and
 * disposes of it at the end.
 */
using EVDERIX.Tests.Support;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace EVDERIX.Tests
{
    /// <summary>The service as started from the README: module loading, SOAP, REST/JSON and users.</summary>
    public class EVDERIXTests
    {
        private const string Vid = "{CF9B17A3-9571-473B-A9B7-BFEDFA98F969}";
        /// <summary>
        /// Vid in URL form, with the braces encoded as %7B and %7D, used as the first path segment
        /// of REST requests.
        /// </summary>
        private const string VidPath = "/%7BCF9B17A3-9571-473B-A9B7-BFEDFA98F969%7D/";

        private static Service Start() { return new Service(new[] { "Lorrara.EVDERIX.CancelaVID.dll" }); }

        [Fact]
        public void ServiceLoadsTheModuleAndListsItsActionsAndDevices()
        {
            using (var service = Start())
            {
                Assert.Contains("{CF9B17A3-9571-473B-A9B7-BFEDFA98F969} Biblioteca de Comunicação com Cancela via controlador VID8", service.Output);
                // Registers device portaria so it shows up in the resource list.
                service.Http("GET", VidPath + "SET_CONFIG?device_id=portaria&ip=127.0.0.1:1");
                // Item2 is the response body; its UTF-8 bytes are parsed into a Reply so the XML
                // can be queried.
                var resources = new Reply(System.Text.Encoding.UTF8.GetBytes(service.Http("GET", "/x/GET_RESOURCES").Item2));
                var resource = resources.Xml.SelectSingleNode("//resource[@id='" + Vid + "']");
                Assert.Equal("CANCELA", resource.Attributes["device_type"].Value);
                // The module offers exactly six actions, ABRIR_CANCELA among them.
                Assert.Equal(6, resource.SelectNodes("actions/action").Count);
                Assert.NotNull(resource.SelectSingleNode("actions/action[.='ABRIR_CANCELA']"));
                Assert.NotNull(resource.SelectSingleNode("devices/device[@name='portaria']"));
            }
        }

        [Fact]
        public void SoapAndRestRunModuleActionsAndReportUnknownOnes()
        {
            using (var service = Start())
            {
                var soap = service.Execute(Vid, "GET_INFO", new Dictionary<string, string>());
                Assert.Equal(Vid, soap["id"]);
                Assert.Equal("CANCELA", soap["deviceType"]);
                Assert.Contains("<result name=\"nome\">Biblioteca de Comunicação com Cancela via controlador VID8</result>", service.Http("GET", VidPath + "GET_INFO").Item2);

                // An unknown module id gets an error that names the id.
                Assert.Equal("module not found: {00000000-0000-0000-0000-000000000000}",
                    service.Execute("{00000000-0000-0000-0000-000000000000}", "GET_INFO", new Dictionary<string, string>()).Error);
                // An unknown action over REST comes back as an error element naming both the
                // action and the module.
                Assert.Contains("<error><detail>action (NADA) not found: " + Vid + "</detail></error>", service.Http("GET", VidPath + "NADA").Item2);
            }
        }

        [Fact]
        public void FirstUserTurnsOnBasicAuthenticationForSoapAndRest()
        {
            using (var service = Start())
            {
                // An empty password is refused, and GET_USERS still answers 200 without a login
                // because no user exists yet.
                Assert.Contains("Dados de usuário inválidos", service.Http("GET", "/x/SET_USER?codigo=ana&senha=").Item2);
                Assert.Equal(200, service.Http("GET", "/x/GET_USERS").Item1);
                Assert.Contains("<result name=\"status\">OK</result>", service.Http("GET", "/x/SET_USER?codigo=ana&senha=s3nha").Item2);

                // Once a user exists, requests get 401 when they have no credentials, a wrong
                // password or an unknown user, on the JSON path too.
                Assert.Equal(401, service.Http("GET", "/x/GET_USERS").Item1);
                Assert.Equal(401, service.Http("GET", "/x/GET_USERS", "ana", "errada").Item1);
                Assert.Equal(401, service.Http("GET", "/json/x/GET_USERS", "bia", "s3nha").Item1);
                // SOAP without credentials gets an error reply rather than a status code.
                Assert.Equal("Usuário não autorizado", service.Execute(Vid, "GET_INFO", new Dictionary<string, string>()).Error);

                var users = service.Http("GET", "/x/GET_USERS", "ana", "s3nha");
                Assert.Equal(200, users.Item1);
                // The listing carries a senha attribute; its value is not checked.
                Assert.Contains("<usuario codigo=\"ana\" senha=\"", users.Item2);
                Assert.Equal(Vid, service.Execute(Vid, "GET_INFO", new Dictionary<string, string>(), "ana", "s3nha")["id"]);
            }
        }

        [Fact]
        public void SetInativoRemovesTheStoredDeviceConfig()
        {
            using (var service = Start())
            {
                service.Http("GET", VidPath + "SET_CONFIG?device_id=d1&ip=127.0.0.1:9");
                service.Http("GET", VidPath + "SET_CONFIG?device_id=d2&ip=127.0.0.1:8");
                // SET_INATIVO for d1 drops only that device's entry from config.xml in the service
                // folder.
                Assert.Contains("<result name=\"status\">OK</result>", service.Http("GET", VidPath + "SET_INATIVO?device_id=d1&config_id=c1").Item2);
                var config = File.ReadAllText(Path.Combine(service.Dir, "config.xml"));
                Assert.DoesNotContain("deviceId=\"d1\"", config);
                Assert.Contains("deviceId=\"d2\"", config);
            }
        }

        [Fact]
        public void RestQueryValuesKeepEncodedEqualsSignsAndReadPlusAsSpace()
        {
            using (var service = new Service(new[] { "Lorrara.EVDERIX.MedidorAmostra.Generico.dll" }))
            {
                const string gen = "/%7BC90EFD1D-B33E-4B0E-BB74-0C61D64AC41F%7D/", query = "//Amostra[Id='{0}']/Umidade";
                // The path value uses + for a space, while the string value is escaped with
                // EscapeDataString, so its = arrives encoded.
                var set = service.Http("GET", gen + "SET_CONFIG?device_id=g1&path=amostras+gen&tempoLeitura=1&string=" + System.Uri.EscapeDataString(query));
                Assert.Equal("OK", new Reply(System.Text.Encoding.UTF8.GetBytes(set.Item2))["status"]);
                var config = new Reply(System.Text.Encoding.UTF8.GetBytes(service.Http("GET", gen + "GET_CONFIG?device_id=g1").Item2));
                // Both come back decoded: the = inside string does not split the pair, and +
                // became a space.
                Assert.Equal(new[] { query, "amostras gen" }, new[] { config["string"], config["path"] });
            }
        }

        [Fact]
        public void SetConfigStillAnswersAfterCapturesThatMadeWinFormsControls()
        {
            // A blank 64 by 48 PNG is saved, and its path is put in DSHOW_CAMERA3 before the
            // service starts.
            var picture = Path.Combine(Modules.WorkDir, "dshow3.png");
            using (var bitmap = new System.Drawing.Bitmap(64, 48))
                bitmap.Save(picture, System.Drawing.Imaging.ImageFormat.Png);
            System.Environment.SetEnvironmentVariable("DSHOW_CAMERA3", picture);
            using (var service = new Service(new[] { "Lorrara.EVDERIX.Camera.DirectShow.dll", "DirectShow.Capture.dll" }))
            {
                const string dshow = "/%7B4C9540C5-4AE7-4FD4-9A47-DD67579D7F4B%7D/";
                service.Http("GET", dshow + "SET_CONFIG?device_id=cam3&ip=3");
                // Twenty captures run first, so the SET_CONFIG calls below come after all of them.
                for (var i = 0; i < 20; i++)
                    Assert.Contains("<result name=\"image\">", service.Http("GET", dshow + "CAPTURAR_IMAGEM?device_id=cam3").Item2);
                for (var i = 0; i < 5; i++)
                {
                    // Each SET_CONFIG runs on another task, so a hang fails the assert after 10
                    // seconds instead of blocking the test.
                    var set = System.Threading.Tasks.Task.Run(() => service.Http("GET", dshow + "SET_CONFIG?device_id=cam4&ip=4"));
                    Assert.True(set.Wait(10000), "SET_CONFIG did not answer within 10 s");
                    Assert.Contains("<result name=\"status\">OK</result>", set.Result.Item2);
                }
            }
        }

        [Fact]
        public void JsonEndpointAnswersJsonAndHandsTheBodyOnAndImagePageIsServed()
        {
            using (var service = Start())
            {
                var info = service.Http("GET", "/json" + VidPath + "GET_INFO");
                Assert.Equal(200, info.Item1);
                // In JSON, each result is an object under success.content.result, with @name
                // holding the attribute and #text the value.
                Assert.StartsWith("{\"success\":{\"content\":{\"result\":[{\"@name\":\"id\",\"#text\":\"" + Vid + "\"}", info.Item2);

                // A JSON POST body is handed to the action along with the query values, and its
                // placa ends up in config.xml.
                var set = service.Http("POST", "/json" + VidPath + "SET_CONFIG?device_id=j1&ip=127.0.0.1:2", body: "{\"placa\":\"ABC1234\"}", contentType: "application/json; charset=utf-8");
                Assert.Contains("\"#text\":\"OK\"", set.Item2);
                Assert.Contains("ABC1234", File.ReadAllText(Path.Combine(service.Dir, "config.xml")));

                Assert.Contains("Carregar imagem Base64", service.Http("GET", "/imagem").Item2);
            }
        }
    }
}
