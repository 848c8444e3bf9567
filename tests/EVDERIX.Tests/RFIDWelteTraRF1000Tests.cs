using Devices;
using EVDERIX.Tests.Support;
using System.Threading;
using Xunit;

namespace EVDERIX.Tests
{
    public class RFIDWelteTraRF1000Tests
    {
        private const string Id = "{2D651B3B-4AF0-46B4-9841-E1BED5B31646}";

        public RFIDWelteTraRF1000Tests()
        {
            Modules.Load("Lorrara.EVDERIX.RFID.WelteTraRF1000.dll");
        }

        [Fact]
        public void GetTagGivesWhatTheConfiguredAntennaRead()
        {
            // The module's port is fixed at 5578.
            using (var reader = new Rf1000(5578))
            {
                Rfid.Configure(Id, "wt1", "ip", "127.0.0.1", "antena", "2");
                Assert.Equal("", Rfid.Tag(Id, "wt1"));
                lock (reader.Tags) reader.Tags["2"] = "E2000017221101441890ABCD";
                Assert.Equal("E2000017221101441890ABCD", Rfid.Tag(Id, "wt1"));
                Assert.True(Modules.Execute(Id, "SET_TAG", "device_id", "wt1").Success);
                Rfid.AssertProperties(Id, "wt1");
                // The cycle timer ticks without a message loop: it sets the inventory time to 500 ms.
                Thread.Sleep(700);
                lock (reader.Commands)
                    Assert.Equal(new[] { "y Q 9", "e", "x t 0" }, reader.Commands.GetRange(0, 3));
                Assert.Equal("50", reader.Settings["t"]);
            }
        }
    }
}
