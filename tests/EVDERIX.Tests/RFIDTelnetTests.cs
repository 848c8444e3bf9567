/*
 * Checks the telnet RFID module against a stub that sends the lines X0001, A1234 and B777. With
 * delimiter 13 and start character A, GET_TAG yields A1234, the last line starting with A. Once
 * the stub's tags are cleared, GET_TAG returns an empty string. The stub's lists are read and
 * changed under lock.
 */
using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class RFIDTelnetTests
    {
        private const string Id = "{FE0E7181-23D6-4950-9E13-1C08057BDD3D}";

        public RFIDTelnetTests()
        {
            Modules.Load("Lorrara.EVDERIX.RFID.Telnet.dll");
        }

        [Fact]
        public void GetTagGivesTheLastLineWithAPrefix()
        {
            using (var reader = new TelnetReader(Modules.FreePort(), "X0001", "A1234", "B777"))
            {
                Rfid.Configure(Id, "tn1", "ip", "127.0.0.1", "porta", reader.Port.ToString(), "delimiter", "13", "tentativas", "2", "caractereInicial", "A");
                Assert.Equal("A1234", Rfid.Tag(Id, "tn1"));
                // Options answered: WILL SGA, DONT ECHO.
                lock (reader.Received)
                    Assert.Equal(new byte[] { 255, 251, 3, 255, 254, 1 }, reader.Received.GetRange(0, 6));
                // Taken under the same lock used for reading the stub's received bytes above.
                lock (reader.Tags) reader.Tags.Clear();
                Assert.Equal("", Rfid.Tag(Id, "tn1"));
                Assert.True(Modules.Execute(Id, "SET_TAG", "device_id", "tn1").Success);
                Rfid.AssertProperties(Id, "tn1");
            }
        }
    }
}
