/*
 * Checks the CRC16 display module with two stubs, one answering 0x01 and the other 0x06. Sending
 * to the first stub is acknowledged in one frame, with the accented text and the options the stub
 * read. Pointing the same device at the second stub makes SET_MENSAGEM fail after three frames,
 * none of which the stub rejected.
 */
using Devices;
using EVDERIX.Tests.Support;
using System.Linq;
using Xunit;

namespace EVDERIX.Tests
{
    public class PainelSpiderCRC16Tests
    {
        private const string Id = "{B4565597-7679-F3A1-9E05-38FB4A8C084E4}";

        public PainelSpiderCRC16Tests()
        {
            Modules.Load("Lorrara.EVDERIX.PainelSpiderCRC16.dll");
        }

        [Fact]
        public void ConfigRoundTripsMessageWithItsCrcIsAcknowledgedAndAWrongAnswerReported()
        {
            using (var panel = new SpiderPanel(Modules.FreePort(), "crc16", 0x01))
            using (var other = new SpiderPanel(Modules.FreePort(), "crc16", 0x06))
            {
                // config[3] holds the porta value, which is replaced below to switch stubs.
                var config = new[] { "ip", "127.0.0.1", "porta", panel.Port.ToString(), "Text_Size", "8x16", "Fixed_Screen", "1", "Speed_Screen", "2" };
                Assert.Equal("OK", Modules.Execute(Id, "SET_CONFIG", new[] { "device_id", "cr1" }.Concat(config).ToArray())["status"]);
                var stored = Modules.Execute(Id, "GET_CONFIG", "device_id", "cr1");
                for (int i = 0; i < config.Length; i += 2)
                    Assert.Equal(config[i + 1], stored[config[i]]);
                var info = Modules.Execute(Id, "GET_INFO");
                Assert.Equal(new[] { Id, "Biblioteca de Comunicação com Display Spider Protocolo CRC16" }, new[] { info["id"], info["nome"] });

                Assert.Equal("OK", Modules.Execute(Id, "SET_MENSAGEM", "device_id", "cr1", "mensagem", "Olá Ônibus")["result"]);
                // The accented text arrives unchanged, along with the options the stub parsed from
                // the frame.
                Assert.Equal(new[] { "Olá Ônibus", "AA4008AA04AA14" }, new[] { panel.Text, panel.Options });
                Assert.Equal(1, panel.Frames);

                // Only the port changes, so the device now talks to the stub answering 0x06.
                config[3] = other.Port.ToString();
                Modules.Execute(Id, "SET_CONFIG", new[] { "device_id", "cr1" }.Concat(config).ToArray());
                Assert.Equal("falha na tentativa de enviar mensagem!", Modules.Execute(Id, "SET_MENSAGEM", "device_id", "cr1", "mensagem", "Olá").Error);
                // Three frames reached the other stub, so the module made three attempts before
                // reporting the failure.
                Assert.Equal(new[] { 3, 0 }, new[] { other.Frames, other.Rejected });
            }
        }
    }
}
