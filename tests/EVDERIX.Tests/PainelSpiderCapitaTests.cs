/*
 * Runs the capital-protocol display module against a stub that answers 0x06. With retorno_ok set
 * to 6, the message is accepted in a single frame. After retorno_ok changes to 7, the same answer
 * no longer counts as success and SET_MENSAGEM fails after further attempts.
 */
using Devices;
using EVDERIX.Tests.Support;
using System.Linq;
using Xunit;

namespace EVDERIX.Tests
{
    public class PainelSpiderCapitaTests
    {
        private const string Id = "{7BACBCC1-D9AD-4101-BCF6-4D729DDDB55F}";

        public PainelSpiderCapitaTests()
        {
            Modules.Load("Lorrara.EVDERIX.PainelSpiderCapital.dll");
        }

        [Fact]
        public void ConfigRoundTripsMessageIsAcknowledgedAndAWrongAnswerReported()
        {
            using (var panel = new SpiderPanel(Modules.FreePort(), "capital", 0x06))
            {
                // retorno_ok sits at index 11, which is the value changed below.
                var config = new[] { "ip", "127.0.0.1", "porta", panel.Port.ToString(), "check", "1", "num_envios", "1", "efeitos", "C40A", "retorno_ok", "6" };
                Assert.Equal("OK", Modules.Execute(Id, "SET_CONFIG", new[] { "device_id", "sc1" }.Concat(config).ToArray())["status"]);
                var stored = Modules.Execute(Id, "GET_CONFIG", "device_id", "sc1");
                for (int i = 0; i < config.Length; i += 2)
                    Assert.Equal(config[i + 1], stored[config[i]]);
                var info = Modules.Execute(Id, "GET_INFO");
                Assert.Equal(new[] { Id, "JORNAL_INDOOR" }, new[] { info["id"], info["deviceType"] });

                Assert.Equal("OK", Modules.Execute(Id, "SET_MENSAGEM", "device_id", "sc1", "mensagem", "Atenção (41)")["result"]);
                // "(41)" arrives as A in the text, and the efeitos value C40A is passed through as
                // the options.
                Assert.Equal(new[] { "Atenção A", "C40A" }, new[] { panel.Text, panel.Options });
                Assert.Equal(1, panel.Frames);

                config[11] = "7";
                Modules.Execute(Id, "SET_CONFIG", new[] { "device_id", "sc1" }.Concat(config).ToArray());
                Assert.Equal("falha na tentativa de enviar mensagem!", Modules.Execute(Id, "SET_MENSAGEM", "device_id", "sc1", "mensagem", "Saída").Error);
                // Frames rose from 1 to 4, so the failing send made three attempts, and the stub
                // rejected none of them.
                Assert.Equal(new[] { 4, 0 }, new[] { panel.Frames, panel.Rejected });
            }
        }
    }
}
