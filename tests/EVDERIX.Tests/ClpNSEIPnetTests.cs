/*
 * Runs the NSE IPnet module against a fake modem that holds its outputs as bits. It checks config,
 * light status and switching, plus the command code in each raw request.
 */
using System.Linq;
using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class ClpNSEIPnetTests
    {
        private const string Id = "{C37B65CE-7BC6-45EF-8859-A1431525FB1F}";

        public ClpNSEIPnetTests()
        {
            Modules.Load("Lorrara.EVDERIX.Clp.NSEIPnet.dll");
        }

        [Fact]
        public void LightsSwitchGreenAndRedOutputs()
        {
            // Both lights red: outputs 2 and 4 on.
            using (var modem = new NseIpnet(Modules.FreePort(), "01234") { Outputs = 0xA })
            {
                Assert.Equal("OK", Clp.SetConfig(Id, "nse1", modem.Port, "modelo", "22", "id_produto", "01234")["status"]);
                var config = Modules.Execute(Id, "GET_CONFIG", "config_id", "nse1");
                Assert.Equal(new[] { modem.Port.ToString(), "22", "01234" }, new[] { config["porta"], config["modelo"], config["id_produto"] });
                Assert.Equal("CLP", Modules.Execute(Id, "GET_INFO")["deviceType"]);

                Clp.Steps(Id, "nse1", "Semaforo1 statusSemaforo FECHADO", "Semaforo1 abrirSemaforo OK", "Semaforo1 statusSemaforo ABERTO", "Semaforo2 statusSemaforo FECHADO",
                    "Semaforo1 abrirSemaforo OK", "Semaforo2 abrirSemaforo OK", "Semaforo2 fecharSemaforo OK", "Semaforo2 statusSemaforo FECHADO");
                // The outputs go from 0xA (outputs 2 and 4) to 0x9 (outputs 1 and 4). Semaforo1
                // went green, and Semaforo2, opened then closed, is back on red.
                Assert.Equal(0x9, modem.Outputs);
                // Only the four characters at offset 11 of each request are compared. Three
                // switching pairs appear for four light actions, because the second abrirSemaforo
                // on Semaforo1 switches nothing.
                Assert.Equal(new[] { "1000", "1000", "1101", "1202", "1000", "1000", "1000", "1000", "1000", "1000", "1103", "1204", "1000", "1000", "1203", "1104", "1000", "1000" },
                    modem.Requests.Select(r => r.Substring(11, 4)));
                // A gate action on a light is rejected, with an error naming the action.
                Assert.Contains("abrirCancela", Clp.Execute(Id, "nse1", "Semaforo1", "abrirCancela").Error);
            }
        }
    }
}
