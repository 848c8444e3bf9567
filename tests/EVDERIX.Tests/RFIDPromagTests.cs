/*
 * Checks the card-reader module against a stub whose card can be set. With no card, GET_TAG gives
 * an empty placa_cavalo and no buffer element. Once a card is set, GET_TAG returns the decoded
 * value plus the raw frame, base64 encoded, wrapped in STX and ETX.
 */
using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class RFIDPromagTests
    {
        private const string Id = "{83E3E0AD-3506-4ABC-9A8C-365A561FEB9D}";

        public RFIDPromagTests()
        {
            Modules.Load("Lorrara.EVDERIX.RFID.Promag.dll");
        }

        [Fact]
        public void GetTagDecodesTheCardFrame()
        {
            using (var reader = new Promag(Modules.FreePort()))
            {
                Rfid.Configure(Id, "pm1", "ip", "127.0.0.1", "porta", reader.Port.ToString(), "tentativas", "2");
                var none = Modules.Execute(Id, "GET_TAG", "device_id", "pm1");
                Assert.Equal("", none["placa_cavalo"]);
                Assert.Null(none.Xml.SelectSingleNode("//result[@name='buffer']"));
                reader.Card = "0000A01F40";
                var read = Modules.Execute(Id, "GET_TAG", "device_id", "pm1");
                Assert.Equal("160 08000", read["placa_cavalo"]);
                Assert.Contains("\u00020000A01F40\r\n\u0003", System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(read["buffer"])));
                Assert.True(Modules.Execute(Id, "SET_TAG", "device_id", "pm1").Success);
                Rfid.AssertProperties(Id, "pm1");
                // The count covers every call above, so it would rise if SET_TAG or the property
                // checks opened connections of their own.
                Assert.Equal(2, reader.Connections);
            }
        }
    }
}
