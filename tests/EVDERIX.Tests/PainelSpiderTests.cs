/*
 * Checks the basic display module. The config and info round-trip, and a message with accents and
 * Ç reaches the stub unchanged, along with the options it parsed. The stub rejects nothing.
 */
using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class PainelSpiderTests
    {
        private const string Id = "{AA7A6D32-C983-4859-87C8-9A76414573AD}";

        public PainelSpiderTests()
        {
            Modules.Load("Lorrara.EVDERIX.PainelSpider.dll");
        }

        [Fact]
        public void ConfigRoundTripsAndMessageWithItsBccIsShown()
        {
            using (var panel = new SpiderPanel(Modules.FreePort(), "spider"))
            {
                var port = panel.Port.ToString();
                Assert.Equal("OK", Modules.Execute(Id, "SET_CONFIG", "device_id", "sp1", "ip", "127.0.0.1", "porta", port)["status"]);
                var config = Modules.Execute(Id, "GET_CONFIG", "device_id", "sp1");
                Assert.Equal(new[] { "127.0.0.1", port }, new[] { config["ip"], config["porta"] });
                var info = Modules.Execute(Id, "GET_INFO");
                Assert.Equal(new[] { Id, "JORNAL_INDOOR" }, new[] { info["id"], info["deviceType"] });

                Assert.Equal("OK", Modules.Execute(Id, "SET_MENSAGEM", "device_id", "sp1", "mensagem", "Olá, Doca Ç-3")["result"]);
                // The frame can reach the stub after SET_MENSAGEM has returned, so the test waits
                // for it before checking.
                Modules.Until(() => panel.Frames == 1);
                Assert.Equal(new[] { "Olá, Doca Ç-3", "00C9C8C19E04" }, new[] { panel.Text, panel.Options });
                // Zero rejections means the stub accepted the frame's BCC.
                Assert.Equal(0, panel.Rejected);
            }
        }
    }
}
