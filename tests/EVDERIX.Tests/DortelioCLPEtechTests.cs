/*
 * Runs the Dortelio Etech module against a fake server, found through the PRC1070_SERVIDOR
 * environment variable, that holds a plate and a process code. Reading the tag returns the plate
 * and SET_TAG writes both values. Finishing a process clears it, and with no server both calls
 * fail with the antenna message.
 */
using Devices;
using EVDERIX.Tests.Support;
using System;
using Xunit;

namespace EVDERIX.Tests
{
    public class DortelioCLPEtechTests
    {
        private const string Id = "{E5292438-55CC-47B6-B87D-8B57CBE17A60}";

        public DortelioCLPEtechTests()
        {
            Modules.Load("Lorrara.EVDERIX.Dortelio.CLP.Etech.dll");
        }

        [Fact]
        public void SetTagWritesThePlateThatGetTagReads()
        {
            using (var server = new Etech(Modules.FreePort(), "ABC1D23"))
            {
                // Set before the first call so the module connects to this server. The variable
                // applies to the whole process.
                Environment.SetEnvironmentVariable("PRC1070_SERVIDOR", "127.0.0.1:" + server.Port);
                Rfid.Configure(Id, "et1");
                Assert.Equal("ABC1D23", Rfid.Tag(Id, "et1", "placa"));
                Assert.Equal("OK", Modules.Execute(Id, "SET_TAG", "device_id", "et1", "codigoProcesso", "42", "placa", "XYZ9K87")["result"]);
                Assert.Equal(new[] { "XYZ9K87", "42" }, new[] { server.Placa, server.Processo });
                Assert.Equal("XYZ9K87", Rfid.Tag(Id, "et1", "placa"));
                // An empty plate is refused with a fixed message.
                Assert.Equal("Não foi possível gravar a tag.", Modules.Execute(Id, "SET_TAG", "device_id", "et1", "codigoProcesso", "43", "placa", "")?.Error);
                // finalizaProcesso sends FINALIZAR with the code and leaves the server with no
                // process.
                Assert.Equal("OK", Modules.Execute(Id, "SET_TAG", "device_id", "et1", "codigoProcesso", "42", "finalizaProcesso", "1")["result"]);
                Assert.Null(server.Processo);
                Assert.Contains("FINALIZAR 42", server.Commands);
                server.Placa = null;
                // With no plate on the server, the tag reads as empty text.
                Assert.Equal("", Rfid.Tag(Id, "et1", "placa"));
                var properties = Modules.Execute(Id, "GET_PROPERTIES", "device_id", "et1");
                Assert.Equal(new[] { "", "" }, new[] { properties["codigoProcesso"], properties["placa"] });
            }
        }

        [Fact]
        public void NoServerGivesTheAntennaError()
        {
            // A free port means nothing answers.
            Environment.SetEnvironmentVariable("PRC1070_SERVIDOR", "127.0.0.1:" + Modules.FreePort());
            Assert.Equal("Falha na comunicação com Antena 1.", Modules.Execute(Id, "GET_TAG", "device_id", "et2").Error);
            Assert.Equal("Falha na comunicação com Antena 1.", Modules.Execute(Id, "SET_TAG", "device_id", "et2", "codigoProcesso", "1", "placa", "ABC1D23").Error);
        }
    }
}
