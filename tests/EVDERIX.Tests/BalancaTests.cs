/*
 * Drives the scale module through its command interface against a simulated serial scale on one
 * end of a port pair, while the module reads the other end named in portName. The test sets the
 * full serial and framing configuration and reads part of it back. It then captures the weight
 * while the scale is stable and then unstable, and switches the port status off and on.
 */
using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class BalancaTests
    {
        private const string Id = "{0ED00CA6-F674-4EA3-8042-9D0E59C1BF7F}";

        public BalancaTests()
        {
            // xUnit builds a fresh instance for each test, so the module is loaded before every
            // test method runs.
            Modules.Load("Lorrara.EVDERIX.Balanca.dll");
        }

        [Fact]
        public void ConfigRoundTripsWeightNeedsFourEqualFramesAndStatusOpensAndClosesThePort()
        {
            using (var pair = new SerialPair())
            using (var scale = new SerialScale(pair.DevicePort, 1234))
            {
                // initialPos 4 and length 5 cut the weight out of each frame that ends in
                // delimiter 13, the carriage return: in ST1 01234kg the five characters from index
                // 4 are 01234, read as 1234.
                Assert.Equal("OK", Modules.Execute(Id, "SET_CONFIG", "device_id", "bal1", "portName", pair.DriverPort, "baudrate", "4800", "databits", "8",
                    "stopbits", "1", "parity", "0", "handshake", "0", "rtsenable", "0", "dtrenable", "0", "discartnull", "0", "idleTime", "60",
                    "delimiter", "13", "initialPos", "4", "length", "5", "securityReads", "4", "delimiterLength", "30")["status"]);
                var config = Modules.Execute(Id, "GET_CONFIG", "device_id", "bal1");
                Assert.Equal(new[] { pair.DriverPort, "4800", "8", "0", "60", "13", "4", "5", "4" }, new[] { config["portName"], config["baudrate"],
                    config["databits"], config["dtrenable"], config["idleTime"], config["delimiter"], config["initialPos"], config["length"], config["securityReads"] });
                Assert.Equal("BALANCA", Modules.Execute(Id, "GET_INFO", "device_id", "bal1")["deviceType"]);

                var peso = Modules.Execute(Id, "CAPTURAR_PESO", "device_id", "bal1");
                Assert.Equal(new[] { "Estável", "1234" }, new[] { peso["estado"], peso["peso"] });
                Assert.Contains("ST1 01234kg\r", peso["lastBuffer"]);
                scale.Unstable = true;
                Assert.Equal("Instável", Modules.Execute(Id, "CAPTURAR_PESO", "device_id", "bal1")["estado"]);
                // Only a lower bound is checked on the frames the scale sent across both captures,
                // since securityReads 4 asks for four equal frames per reading.
                Assert.True(scale.Frames >= 12);

                Assert.Equal("1", Modules.Execute(Id, "GET_STATUS", "device_id", "bal1")["status"]);
                // Status 0 closes the port and 1 reopens it, and GET_STATUS reads each change
                // back.
                Modules.Execute(Id, "SET_STATUS", "device_id", "bal1", "status", "0");
                Assert.Equal("0", Modules.Execute(Id, "GET_STATUS", "device_id", "bal1")["status"]);
                Modules.Execute(Id, "SET_STATUS", "device_id", "bal1", "status", "1");
                Assert.Equal("1", Modules.Execute(Id, "GET_STATUS", "device_id", "bal1")["status"]);
            }
        }
    }
}
