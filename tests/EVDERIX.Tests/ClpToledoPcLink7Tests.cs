/*
 * Runs the Toledo PcLink7 module against a fake board that holds named state values. It checks
 * config, weight capture, sensor, gate and light status and commands, and display text, by reading
 * and changing those values.
 */
using System.Linq;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class ClpToledoPcLink7Tests
    {
        private const string Id = "{56EBC626-43F4-412A-A003-66A0A88FB341}";

        public ClpToledoPcLink7Tests()
        {
            Modules.Load("Lorrara.EVDERIX.Clp.ToledoPcLink7.dll");
        }

        /// <summary>
        /// Extra name and value pairs, such as mensagem, are appended after the fixed EXECUTE
        /// arguments.
        /// </summary>
        private static Reply Execute(string device, string action, params string[] nameValues)
        {
            return Modules.Execute(Id, "EXECUTE", new[] { "config_id", "clp32", "device_id", device, "action", action }.Concat(nameValues).ToArray());
        }

        [Fact]
        public void ConfigRoundTripsAndTheMcaBoardAnswersAndObeys()
        {
            using (var board = new PcLinkBoard("127.0.0.32", "Liquido=12345.6", "EstadoBalanca=Estavel", "EstadoCancelaA=Fechada", "EstadoCancelaB=Aberta",
                "EstadoSensorTransversalA=Ocultado", "EstadoSensorTransversalB=Ocultado", "EstadoSensorTransversalDoMeioB=Ocultado",
                "EstadoSensorLongitudinal=Desocultado", "EstadoEntrada0=Ativo", "EstadoEntrada3=Ativo", "EstadoEntrada5=Desativado"))
            {
                // Besides the board address, the config holds ipLmp and portaMca, which round-trip
                // as given.
                Assert.Equal("OK", Modules.Execute(Id, "SET_CONFIG", "config_id", "clp32", "device_id", "clp32", "ip", "127.0.0.32", "porta", "502", "ipLmp", "127.0.0.1", "portaMca", "20001")["status"]);
                var config = Modules.Execute(Id, "GET_CONFIG", "config_id", "clp32");
                Assert.Equal(new[] { "127.0.0.32", "502", "127.0.0.1", "20001" }, new[] { config["ip"], config["porta"], config["ipLmp"], config["portaMca"] });
                var info = Modules.Execute(Id, "GET_INFO");
                Assert.Equal(new[] { Id, "CLP" }, new[] { info["id"], info["deviceType"] });

                var peso = Execute("Balanca", "capturarPeso");
                // The net weight 12345.6 comes back rounded to 12346, and Estavel comes back as
                // Estável.
                Assert.Equal(new[] { "Estável", "12346" }, new[] { peso["status"], peso["peso"] });
                // Ocultado and Ativo read PRESENTE. Desocultado, Desativado and states the board
                // does not hold read AUSENTE, as with Sensor1.
                Assert.Equal("PRESENTE AUSENTE PRESENTE AUSENTE PRESENTE AUSENTE AUSENTE PRESENTE AUSENTE AUSENTE",
                    string.Join(" ", new[] { "TransversalA", "TransvMeioA", "TransvMeioB", "Longitudinal", "Sensor0", "Sensor1", "Sensor2", "Sensor3", "Sensor4", "Sensor5" }
                        .Select(s => Execute(s, "statusSensor")["result"])));

                Assert.Equal("OK", Execute("CancelaA", "abrirCancela")["result"]);
                // After abrirCancela, the board's state changes from Fechada to Aberta.
                Assert.Equal("Aberta", board["EstadoCancelaA"]);
                Assert.Equal("ABERTO", Execute("CancelaA", "statusCancela")["result"]);
                Assert.Equal("OK", Execute("CancelaB", "fecharCancela")["result"]);
                Assert.Equal("FECHADO", Execute("CancelaB", "statusCancela")["result"]);
                // A gate that is still rising is also closed on command: its state goes from
                // Subindo to Fechada.
                board["EstadoCancelaB"] = "Subindo";
                Assert.Equal("OK", Execute("CancelaB", "fecharCancela")["result"]);
                Assert.Equal("Fechada", board["EstadoCancelaB"]);

                Assert.Equal("OK", Execute("SemaforoExternoA", "abrirSemaforo")["result"]);
                Assert.Equal("ABERTO", Execute("SemaforoExternoA", "statusSemaforo")["result"]);
                Assert.Equal("OK", Execute("SemaforoInternoB", "fecharSemaforo")["result"]);
                // Opening ExternoA writes Aberto. Closing InternoB, which had no state, leaves it
                // without one.
                Assert.Equal(new[] { "Aberto", null }, new[] { board["EstadoSemaforoExternoA"], board["EstadoSemaforoInternoB"] });

                // The message goes through unchanged, accented letter included.
                Assert.Equal("OK", Execute("DisplayA", "EscreveDisplay", "mensagem", "Suba na balança")["result"]);
                Assert.Equal("Suba na balança", board["DisplayA"]);
            }
        }
    }
}
