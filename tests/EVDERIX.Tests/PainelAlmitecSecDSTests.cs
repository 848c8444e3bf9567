/*
 * Checks the indoor display module against a stub that records each frame it receives as hex,
 * along with the text it shows. One test shows that the config round-trips and that SET_MENSAGEM
 * clears the display before sending the message, with an unsupported character replaced by ?. The
 * other test shows that a 33-character message is refused after the clear frame has already gone
 * out.
 */
using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class PainelAlmitecSecDSTests
    {
        private const string Id = "{E5BD1DA8-871A-F492-FE05-38FB4A8C0726B}";

        public PainelAlmitecSecDSTests()
        {
            Modules.Load("Lorrara.EVDERIX.PainelAlmitec.SecDSDT.dll");
        }

        [Fact]
        public void ConfigRoundTripsAndAccentedMessageIsShown()
        {
            using (var display = new AlmitecDisplay(Modules.FreePort()))
            {
                var port = display.Port.ToString();
                Assert.Equal("OK", Modules.Execute(Id, "SET_CONFIG", "device_id", "a1", "ip", "127.0.0.2", "porta", port)["status"]);
                var config = Modules.Execute(Id, "GET_CONFIG", "device_id", "a1");
                Assert.Equal(new[] { "127.0.0.2", port }, new[] { config["ip"], config["porta"] });
                var info = Modules.Execute(Id, "GET_INFO");
                Assert.Equal(new[] { Id, "JORNAL_INDOOR" }, new[] { info["id"], info["deviceType"] });

                Assert.Equal("OK", Modules.Execute(Id, "SET_MENSAGEM", "device_id", "a1", "mensagem", "Atenção: Doca Nº 5")["result"]);
                // The accented letters survive but º becomes ?, so the displayed text differs from
                // the sent message in that one character.
                Assert.Equal("Atenção: Doca N? 5", display.Text);
                // Exactly two frames arrive: the clear frame, then the message frame, padded with
                // 28 zero digits after the text.
                Assert.Equal(new[] { "55AA040001", "55AA0520417465" + "6E" + "8190" + "6F3A20446F6361204E3F2035" + new string('0', 28) }, display.Received);
            }
        }

        [Fact]
        public void MessageOver32CharactersIsRefusedAfterTheClear()
        {
            using (var display = new AlmitecDisplay(Modules.FreePort()))
            {
                Modules.Execute(Id, "SET_CONFIG", "device_id", "a2", "ip", "127.0.0.2", "porta", display.Port.ToString());
                var text = new string('x', 33);
                Assert.Equal("A mensagem não deve possuir mais de 32 caracteres. Mensagem: " + text,
                    Modules.Execute(Id, "SET_MENSAGEM", "device_id", "a2", "mensagem", text).Error);
                // Only the clear frame arrived, because the length check runs after it. The
                // display is left empty.
                Assert.Equal(new[] { "55AA040001" }, display.Received);
                Assert.Equal("", display.Text);
            }
        }
    }
}
