/*
 * Drives the serial sample-meter module end to end through Modules.Execute, addressing the device
 * ser1 in every call. It stores a configuration and reads it back. It starts and stops a capture
 * against a simulated meter on a linked pair of serial ports. It then answers last-sample and
 * history queries from XML result files that the test writes itself. Module state lives behind
 * Modules, so the calls must run in order: SET_CONFIG comes first, and the capture status must
 * read 0, then 1, then 0 around INICIAR_CAPTURA and PARAR_CAPTURA.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Devices;
using EVDERIX.Tests.Support;
using Lorrara.EVDERIX.Lib;
using Lorrara.EVDERIX.MedidorAmostra.Lib;
using Xunit;

namespace EVDERIX.Tests
{
    public class MedidorAmostraSeriTests
    {
        /// <summary>
        /// Identifies the loaded module in each Modules.Execute call below.
        /// </summary>
        private const string Id = "{2625B221-DEA9-4F43-A23E-EABB4D0DCBCB}";

        /// <summary>
        /// xUnit builds a new instance for each test, so the module library is loaded before every
        /// test runs.
        /// </summary>
        public MedidorAmostraSeriTests()
        {
            Modules.Load("Lorrara.EVDERIX.MedidorAmostra.Serial.dll");
        }

        /// <summary>
        /// Writes samples into the result file that the module reads for the day 'dias' days before
        /// today. The file name carries the device id ser1 and the date as ddMMyyyy, so dias 1
        /// gives yesterday's file. The Data directory is created first because the serializer
        /// writes into it.
        /// </summary>
        private static void Store(int dias, params Amostra[] amostras)
        {
            Directory.CreateDirectory("Data");
            var file = "EVDERIX_MedidorUmidade_Resultados_ser1_" + DateTime.Now.AddDays(-dias).ToString("ddMMyyyy") + ".xml";
            new AmostraController().SerializeToXml(new List<Amostra>(amostras), Path.Combine("Data", file));
        }

        /// <summary>
        /// Builds one sample stamped minutesAgo minutes in the past, with its reading under the key
        /// umidade; md5 is set to the same text.
        /// </summary>
        private static Amostra Sample(int minutesAgo, string umidade)
        {
            return new Amostra { data = DateTime.Now.AddMinutes(-minutesAgo), md5 = umidade, valores = { new ParmsAux { chave = "umidade", valor = umidade } } };
        }

        [Fact]
        public void ConfigRoundTripsCaptureOpensThePortAndStoredSamplesAreServed()
        {
            using (var pair = new SerialPair())
            using (var meter = new SampleMeter(pair.DevicePort, 300, "SOJA", 13.4m, 24.8m))
            {
                // Every setting is passed as name/value pairs. The amostras value carries the
                // sample definitions from the MedidorAmostra helper, and GET_CONFIG returns them
                // as XML.
                Assert.Equal("OK", Modules.Execute(Id, "SET_CONFIG", "device_id", "ser1", "portName", pair.DriverPort, "baudrate", "9600", "databits", "8",
                    "stopbits", "1", "parity", "0", "handshake", "0", "rtsenable", "0", "dtrenable", "1", "discartnull", "0", "idleTime", "60",
                    "captureTime", "1", "waitBuffer", "100", "lastHistoryTime", "5", "amostras", MedidorAmostra.Amostras)["status"]);
                var config = Modules.Execute(Id, "GET_CONFIG", "device_id", "ser1");
                // The read-back check covers a subset of fields: port name, baud rate, DTR flag,
                // capture time and history time.
                Assert.Equal(new[] { pair.DriverPort, "9600", "1", "1", "5" }, new[] { config["portName"], config["baudrate"], config["dtrenable"], config["captureTime"], config["lastHistoryTime"] });
                // The second sample definition must keep its searchText parameter through the
                // round trip.
                Assert.Equal("UMIDADE:", config.Xml.SelectSingleNode("//result[@name='amostras']/amostra[2]/params/param[@name='searchText']").InnerText);
                Assert.Equal("MEDIDOR_AMOSTRA", Modules.Execute(Id, "GET_INFO", "device_id", "ser1")["deviceType"]);

                // Status 0 means idle. It becomes 1 once capture starts and drops back to 0 after
                // PARAR_CAPTURA.
                Assert.Equal("0", Modules.Execute(Id, "GET_STATUS", "device_id", "ser1")["status"]);
                Assert.Equal("OK", Modules.Execute(Id, "INICIAR_CAPTURA", "device_id", "ser1")["status"]);
                Assert.Equal("1", Modules.Execute(Id, "GET_STATUS", "device_id", "ser1")["status"]);
                // The meter sends, but Mono never raises SerialPort.DataReceived, so nothing is captured.
                Assert.Contains("Tempo de captura excedido", Modules.Execute(Id, "GET_RESULTADO", "device_id", "ser1").Error);
                // The simulated meter did write to its end of the pair, so the timeout above comes
                // from the receive side and not from a silent device.
                Assert.NotEmpty(meter.Sent);
                Assert.Equal("OK", Modules.Execute(Id, "PARAR_CAPTURA", "device_id", "ser1")["status"]);
                Assert.Equal("0", Modules.Execute(Id, "GET_STATUS", "device_id", "ser1")["status"]);

                // Today's file gets samples from 10 minutes and 1 minute ago. Yesterday's file
                // gets one sample from 1440 minutes, or one day, ago.
                Store(0, Sample(10, "13.10"), Sample(1, "13.40"));
                Store(1, Sample(1440, "12.00"));
                // GET_ULTIMO yields only the newest reading, 13.40 from one minute ago.
                // GET_HISTORICO with dias 0 returns today's two readings oldest first, and with
                // dias 1 only yesterday's 12.00.
                Assert.Equal(new[] { "13.40" }, MedidorAmostra.Values(Modules.Execute(Id, "GET_ULTIMO", "device_id", "ser1"), "umidade"));
                Assert.Equal(new[] { "13.10", "13.40" }, MedidorAmostra.Values(Modules.Execute(Id, "GET_HISTORICO", "device_id", "ser1", "dias", "0"), "umidade"));
                Assert.Equal(new[] { "12.00" }, MedidorAmostra.Values(Modules.Execute(Id, "GET_HISTORICO", "device_id", "ser1", "dias", "1"), "umidade"));
            }
        }
    }
}
