/*
 * Drives the QR-code reader module against a stub reader that holds codes by key and can produce
 * an access event for a key. A code created with syncronize True appears on the stub with its
 * validity and use count. An EVENTO carrying a read of that code is recorded as one use, and
 * GET_QRCODE_DATES filters uses by a start time in Unix milliseconds. After DELETE the stub holds
 * no codes and a new read records no use. An EVENTO for an unknown device returns an error.
 */
using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class QRCodeIntelbrasSS3Tests
    {
        private const string Id = "{51A4B974-A2D8-43AC-8003-92972D1D9A4E}";

        public QRCodeIntelbrasSS3Tests()
        {
            Modules.Load("Lorrara.EVDERIX.QRCode.IntelbrasSS3540.dll");
        }

        [Fact]
        public void CreatedQrCodeIsSentToTheReaderAndItsUsesAreListedUntilDeleted()
        {
            ModuleInfo.AssertInfo(Id, "Biblioteca de Comunicação com leitor de QR Code Intelbras SS 3540", null);
            using (var reader = new Ss3540(Modules.FreePort(), "admin", "acesso1234"))
            {
                Modules.Execute(Id, "SET_CONFIG", "device_id", "qr1", "ip", "127.0.0.1", "porta", reader.Port.ToString(), "usuario", "admin", "senha", "acesso1234");
                var config = Modules.Execute(Id, "GET_CONFIG", "device_id", "qr1");
                Assert.Equal(new[] { "127.0.0.1", reader.Port.ToString(), "admin", "acesso1234" }, new[] { config["ip"], config["porta"], config["usuario"], config["senha"] });

                var created = Modules.Execute(Id, "SET_QRCODE", "device_id", "qr1", "set_operation", "CREATE", "key", "VISITA-42",
                    "validfrom", "2026-12-13 08:00:00", "validto", "2026-12-14 18:00:00", "qtdeduration", "3", "syncronize", "True");
                Assert.Equal(new[] { "OK", "VISITA-42" }, new[] { created["status"], created["key"] });
                // The stub stores the fields as a query string: ValidFrom, ValidTo, and UseTime
                // taken from qtdeduration.
                Assert.Equal("ValidFrom=2026-12-13 08:00:00&ValidTo=2026-12-14 18:00:00&UseTime=3", reader.QrCodes["VISITA-42"]);

                // Start is set one second before now so that the use recorded next falls after it.
                var start = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 1000;
                Assert.Equal("OK", Modules.Execute(Id, "EVENTO", "device_id", "qr1", "body", reader.Read("VISITA-42"))["status"]);
                var usos = Modules.Execute(Id, "GET_QRCODE_DATES", "device_id", "qr1", "key", "VISITA-42", "start", start.ToString());
                Assert.Single(usos.Xml.SelectNodes("//result[@name='usos']/uso"));
                // A start one minute later excludes that use, so start acts as a lower bound on
                // the use time.
                usos = Modules.Execute(Id, "GET_QRCODE_DATES", "device_id", "qr1", "key", "VISITA-42", "start", (start + 60000).ToString());
                Assert.Empty(usos.Xml.SelectNodes("//result[@name='usos']/uso"));

                Assert.Equal("OK", Modules.Execute(Id, "SET_QRCODE", "device_id", "qr1", "set_operation", "DELETE", "key", "VISITA-42", "syncronize", "True")["status"]);
                Assert.Empty(reader.QrCodes);
                // The code no longer exists, so this read adds no use, even when counting from the
                // earlier start.
                Modules.Execute(Id, "EVENTO", "device_id", "qr1", "body", reader.Read("VISITA-42"));
                usos = Modules.Execute(Id, "GET_QRCODE_DATES", "device_id", "qr1", "key", "VISITA-42", "start", start.ToString());
                Assert.Empty(usos.Xml.SelectNodes("//result[@name='usos']/uso"));

                // qr9 was never configured.
                Assert.Equal("Dispositivo \"qr9\" não encontrado", Modules.Execute(Id, "EVENTO", "device_id", "qr9", "body", reader.Read("VISITA-42")).Error);
            }
        }
    }
}
