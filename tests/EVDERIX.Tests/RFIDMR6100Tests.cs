/*
 * Checks the RFID reader module against a stub that keeps a tag buffer and logs each command it
 * receives. GET_TAG returns an empty string while the buffer is empty, and the last buffered tag
 * once three have been added. With nothing listening on the configured port, GET_TAG fails with
 * the connection error.
 */
using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class RFIDMR6100Tests
    {
        private const string Id = "{35CF007E-F583-420F-B19F-910A1C7B2260}";

        public RFIDMR6100Tests()
        {
            Modules.Load("Lorrara.EVDERIX.RFID.MR6100.dll");
        }

        [Fact]
        public void GetTagGivesTheLastTagOfTheReadersBuffer()
        {
            using (var reader = new Mr6100(Modules.FreePort()))
            {
                Rfid.Configure(Id, "mr1", "ip", "127.0.0.1", "porta", reader.Port.ToString());
                Assert.Equal("", Rfid.Tag(Id, "mr1"));
                reader.Tags.AddRange(new[] { "E2000017221101441890ABCD", "E2000017221101441890ABCE", "300833B2DDD9014000000001" });
                Assert.Equal("300833B2DDD9014000000001", Rfid.Tag(Id, "mr1"));
                Assert.True(Modules.Execute(Id, "SET_TAG", "device_id", "mr1").Success);
                Rfid.AssertProperties(Id, "mr1");
                // The two Tag calls each sent INVENTORY then BUFFER, and the later calls added one
                // more BUFFER.
                Assert.Equal(new[] { "INVENTORY", "BUFFER", "INVENTORY", "BUFFER", "BUFFER" }, reader.Commands);
            }
        }

        [Fact]
        public void NoReaderGivesAnError()
        {
            // FreePort gives a port nothing listens on, so the connection is refused.
            Modules.Execute(Id, "SET_CONFIG", "device_id", "mr2", "ip", "127.0.0.1", "porta", Modules.FreePort().ToString());
            Assert.Contains("Conexão não foi bem-sucedida.", Modules.Execute(Id, "GET_TAG", "device_id", "mr2").Error);
        }
    }
}
