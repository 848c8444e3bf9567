/*
 * Tests the RFID module that reads tags through a simulated board, where port 100 holds a plate.
 * It checks config, info and default properties. It checks that GET_TAG returns the plate and,
 * once the port is emptied, succeeds with no result element, and that SET_TAG is not implemented.
 * The second test covers a port the board lacks and an address with no board behind it.
 */
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class RFIDToledoPcLink7Tests
    {
        private const string Id = "{6045A514-962B-44C7-9864-FFFE8B714A80}";

        public RFIDToledoPcLink7Tests()
        {
            Modules.Load("Lorrara.EVDERIX.RFID.ToledoPcLink7.dll");
        }

        [Fact]
        public void ConfigRoundTripsAndTheReaderGivesTheTagInFrontOfIt()
        {
            using (var board = new PcLinkBoard("127.0.0.49", "in=0", "porta100=ABC1D23"))
            {
                Assert.Equal("OK", Modules.Execute(Id, "SET_CONFIG", "device_id", "rfid49", "ip", "127.0.0.49", "porta", "100", "ip_lmp", "127.0.0.1", "tempo_espera_ms", "10")["status"]);
                var config = Modules.Execute(Id, "GET_CONFIG", "device_id", "rfid49");
                Assert.Equal(new[] { "127.0.0.49", "100", "127.0.0.1", "10" }, new[] { config["ip"], config["porta"], config["ip_lmp"], config["tempo_espera_ms"] });
                var info = Modules.Execute(Id, "GET_INFO");
                Assert.Equal(new[] { Id, "RFID" }, new[] { info["id"], info["deviceType"] });
                var properties = Modules.Execute(Id, "GET_PROPERTIES", "device_id", "rfid49");
                // Properties that were never set come back as empty strings, and reset comes back
                // as 0.
                Assert.Equal(new[] { "", "", "0" }, new[] { properties["leitura"], properties["timeout"], properties["reset"] });

                Assert.Equal("ABC1D23", Modules.Execute(Id, "GET_TAG", "device_id", "rfid49")["placa_cavalo"]);
                // Empty port text means there is no tag in front of the reader.
                board["porta100"] = "";
                var none = Modules.Execute(Id, "GET_TAG", "device_id", "rfid49");
                // No tag counts as success with no result element, not as an error. none.Text is
                // shown as the message if the assertion fails.
                Assert.True(none.Success && none.Xml.SelectSingleNode("//result") == null, none.Text);
                Assert.Equal("Não implementado", Modules.Execute(Id, "SET_TAG", "device_id", "rfid49", "placa", "XYZ9K88").Error);
            }
        }

        [Fact]
        public void MissingPortOrBoardIsAnError()
        {
            using (new PcLinkBoard("127.0.0.48", "in=0", "porta100=ABC1D23"))
            {
                Modules.Execute(Id, "SET_CONFIG", "device_id", "rfid48", "ip", "127.0.0.48", "porta", "7", "ip_lmp", "127.0.0.1", "tempo_espera_ms", "10");
                // The board has no port 7.
                Assert.Contains("Porta não existe 7", Modules.Execute(Id, "GET_TAG", "device_id", "rfid48").Error);
                Modules.Execute(Id, "SET_CONFIG", "device_id", "rfid48", "ip", "127.0.0.47", "porta", "100", "ip_lmp", "127.0.0.1", "tempo_espera_ms", "10");
                Assert.Contains("Erro de conexão com o leitor no IP 127.0.0.47", Modules.Execute(Id, "GET_TAG", "device_id", "rfid48").Error);
            }
        }
    }
}
