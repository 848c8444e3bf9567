/*
 * Exercises the panel module against a stub that redraws its screen on each update and counts the
 * refreshes. It checks config and info and the list of 39 resources the module offers, such as
 * line counts, font sizes, colours and traffic-light sizes. It then checks that SET_MENSAGEM
 * places two text lines and an arrow, and that SET_STATUS_SEMAFORO replaces the screen with only
 * the arrow. Updates reach the panel asynchronously, so each screen check first waits with
 * Modules.Until for the refresh count.
 */
using Devices;
using EVDERIX.Tests.Support;
using System.Linq;
using System.Xml;
using Xunit;

namespace EVDERIX.Tests
{
    public class PainelSaturnoTests
    {
        private const string Id = "{D9BB2A9F-FEBA-D484-CE05-38FB4A8C0353C}";

        public PainelSaturnoTests()
        {
            Modules.Load("Lorrara.EVDERIX.PainelSaturno.dll");
        }

        [Fact]
        public void ConfigResourcesMessagesAndTrafficLightReachThePanel()
        {
            using (var panel = new SaturnoPanel(Modules.FreePort()))
            {
                var port = panel.Port.ToString();
                Assert.Equal("OK", Modules.Execute(Id, "SET_CONFIG", "device_id", "s1", "ip", "127.0.0.1", "porta", port)["status"]);
                var config = Modules.Execute(Id, "GET_CONFIG", "device_id", "s1");
                Assert.Equal(new[] { "127.0.0.1", port }, new[] { config["ip"], config["porta"] });
                var info = Modules.Execute(Id, "GET_INFO");
                Assert.Equal(new[] { Id, "JORNAL_INDOOR" }, new[] { info["id"], info["deviceType"] });

                var resources = Modules.Execute(Id, "GET_DEVICE_RESOURCES", "device_id", "s1");
                Assert.Equal("OK", resources["status"]);
                // Each resource is flattened to "type value" so that its position and content can
                // be checked together.
                var listed = resources.Xml.SelectNodes("//result[@name='resources']/resource/params").Cast<XmlNode>()
                    .Select(p => p.SelectSingleNode("param[@name='type']").InnerText + " " + p.SelectSingleNode("param[@name='value']").InnerText).ToList();
                Assert.Equal(39, listed.Count);
                // Spot checks at fixed indexes, so reordering the resource list makes them fail.
                Assert.Equal(new[] { "QTDE_LINHAS 3", "TAMANHO_FONTE 4x6", "TAMANHO_FONTE F30", "COR_FONTE VERDE", "TAM_SEMAFORO SETA 48px VERMELHO" },
                    new[] { listed[0], listed[1], listed[29], listed[32], listed[38] });

                Assert.Equal("OK", Modules.Execute(Id, "SET_MENSAGEM", "device_id", "s1", "mensagem", "Doca 1", "tamMensagem1", "F20", "corMensagem1", "VERDE",
                    "mensagem2", "Aguarde à direita", "tamMensagem2", "7x13", "corMensagem2", "VERMELHO", "statusSemaforo", "Aberto", "tamSemaforo", "SETA 48px VERDE")["result"]);
                // SET_MENSAGEM returns before the panel has redrawn, so the test waits for the
                // first refresh before reading the screen.
                Modules.Until(() => panel.Refreshes == 1);
                // Sizes map to panel values: F20 becomes font 18 at y=25, and 7x13 becomes font 09
                // at y=44. VERDE and VERMELHO become 00FF00 and FF0000. Aberto with the 48px arrow
                // gives code 02 at y=48.
                Assert.Equal(new[] { "Doca 1 y=25 font=18 color=00FF00", "Aguarde à direita y=44 font=09 color=FF0000", "arrow y=48 code=02" }, panel.Screen);

                Assert.Equal("OK", Modules.Execute(Id, "SET_STATUS_SEMAFORO", "device_id", "s1", "mensagem", "Fechado")["result"]);
                Modules.Until(() => panel.Refreshes == 2);
                // After Fechado only the arrow remains, now at y=3 with code 04, and the text
                // lines are gone.
                Assert.Equal(new[] { "arrow y=3 code=04" }, panel.Screen);
            }
        }
    }
}
