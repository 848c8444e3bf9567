/*
 * Runs the Intelbras CT3000 module against a fake controller that logs each request and can fake
 * card swipes. The config is stored and read back pair by pair. Each of four doors is then opened,
 * checked and closed, and each of four readers is read while a background task swipes a card on
 * it.
 */
using Devices;
using EVDERIX.Tests.Support;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace EVDERIX.Tests
{
    public class ClpIntelbrasCT3000Tests
    {
        private const string Id = "{04D9AEEE-EFA1-951C-6E06-38FB4A8C04616}";

        public ClpIntelbrasCT3000Tests()
        {
            Modules.Load("Lorrara.EVDERIX.Clp.IntelbrasCT3000.dll");
        }

        private static Reply Execute(string device, string action)
        {
            return Modules.Execute(Id, "EXECUTE", "config_id", "ct1", "device_id", device, "action", action);
        }

        [Fact]
        public void ConfigRoundTripsDoorsMoveAndReadersReturnTheirCards()
        {
            using (var controller = new Ct3000(Modules.FreePort(), "admin", "segredo"))
            {
                var port = controller.Port.ToString();
                // Names and values alternate. Door N uses channel N-1, readers 1 and 3 are set to
                // entry, and readers 2 and 4 to exit.
                var settings = new[] { "ip", "127.0.0.1", "porta", port, "usuario", "admin", "senha", "segredo",
                    "cancelaRFID1", "1", "fluxoRFID1", "E", "cancelaRFID2", "2", "fluxoRFID2", "S", "cancelaRFID3", "3", "fluxoRFID3", "E", "cancelaRFID4", "4", "fluxoRFID4", "S" };
                var request = new List<string> { "config_id", "ct1" };
                request.AddRange(settings);
                Assert.Equal("OK", Modules.Execute(Id, "SET_CONFIG", request.ToArray())["status"]);
                var config = Modules.Execute(Id, "GET_CONFIG", "config_id", "ct1");
                // Steps by two, so settings[i] is the key and settings[i + 1] is the value it must
                // read back as.
                for (int i = 0; i < settings.Length; i += 2)
                    Assert.Equal(settings[i + 1], config[settings[i]]);
                Assert.Equal("CLP", Modules.Execute(Id, "GET_INFO", "config_id", "ct1")["deviceType"]);

                var expected = new List<string>();
                for (int door = 1; door <= 4; door++)
                {
                    var channel = door - 1;
                    Assert.Equal("OK", Execute("Cancela" + door, "abrirCancela")["result"]);
                    Assert.True(controller.Open[channel]);
                    Assert.Equal("ABERTO", Execute("Cancela" + door, "statusCancela")["result"]);
                    Assert.Equal("OK", Execute("Cancela" + door, "fecharCancela")["result"]);
                    Assert.False(controller.Open[channel]);
                    Assert.Equal("FECHADO", Execute("Cancela" + door, "statusCancela")["result"]);
                    // For each door there is a DOOR query before the open, which carries the user
                    // name, and another for the status check. The close repeats the same pattern.
                    expected.AddRange(new[] { "DOOR\t" + channel, "ACCESS_OPEN\t" + channel + "\tadmin", "DOOR\t" + channel, "DOOR\t" + channel, "ACCESS_CLOSE\t" + channel, "DOOR\t" + channel });
                }
                Assert.Equal(expected, controller.Received);

                for (int reader = 1; reader <= 4; reader++)
                {
                    var channel = reader - 1;
                    var card = "000" + reader * 1111;
                    // The swipe comes 300 ms later on another thread, so lerRFID has to wait for
                    // it. The direction matches the configured flow: ENTRY on channels 0 and 2.
                    Task.Run(() => { Thread.Sleep(300); controller.Swipe(channel, channel % 2 == 0 ? "ENTRY" : "EXIT", card); });
                    var read = Execute("RFID" + reader, "lerRFID");
                    // The tag comes back without leading zeros: reader 2 swipes 0002222 and reads
                    // 2222.
                    Assert.Equal(new[] { "OK", "S", card.TrimStart('0') }, new[] { read["result"], read["tag_presente"], read["tag"] });
                }
            }
        }
    }
}
