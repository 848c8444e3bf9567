using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class RFIDUHFSerialReadeTests
    {
        private const string Id = "{EDC33586-6C90-47F9-AFD2-107F229980FE}";

        public RFIDUHFSerialReadeTests()
        {
            Modules.Load("Lorrara.EVDERIX.RFID.UHFSerialReader.dll");
        }

        [Fact]
        public void GetTagGivesTheLastTagIdentified()
        {
            using (var pair = new SerialPair())
            using (var reader = new UhfSerial(pair.DevicePort))
            {
                Rfid.Configure(Id, "uhf1", "porta", pair.DriverPort);
                Assert.Equal("", Rfid.Tag(Id, "uhf1"));
                lock (reader.Tags) reader.Tags.AddRange(new[] { "E2000017221101441890ABCD", "300833B2DDD9014000000001" });
                Assert.Equal("300833B2DDD9014000000001", Rfid.Tag(Id, "uhf1"));
                Assert.True(Modules.Execute(Id, "SET_TAG", "device_id", "uhf1").Success);
                Rfid.AssertProperties(Id, "uhf1");
                Assert.Equal(new[] { "CLEAR", "IDENTIFY", "CLEAR", "IDENTIFY" }, reader.Commands);
            }
        }

        [Fact]
        public void PortThatCannotOpenGivesAnError()
        {
            Modules.Execute(Id, "SET_CONFIG", "device_id", "uhf2", "porta", Modules.WorkDir + "/no-such-port");
            Assert.Contains("Open Comm Port Failed!", Modules.Execute(Id, "GET_TAG", "device_id", "uhf2").Error);
        }
    }
}
