/*
 * Runs the Intelbras Remote module against a fake controller with a login, a relay wired to an
 * input, a set sensor input and a queue of reader events. It checks the gate, sensor, reset and
 * RFID actions, then the failure on a wrong password.
 */
using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class ClpIntelbrasRemoteTests
    {
        private const string Id = "{B467180B-B0F4-714E-DE05-38FB4A8C014A9}";

        public ClpIntelbrasRemoteTests()
        {
            Modules.Load("Lorrara.EVDERIX.Clp.IntelbrasRemote.dll");
        }

        [Fact]
        public void LoginGatesSensorsAndTagEvents()
        {
            using (var clp = new IntelbrasRemoteClp(Modules.FreePort(), "op", "segredo"))
            {
                // Cancela1's relay 1 flips its open input 1; sensor input 3 on; reader MIP 7 reads tag 12345 after another reader's event.
                clp.Gates[1] = new[] { 1 };
                clp.Inputs[2] = true;
                // The first event comes from MIP 5, not the configured 7, so lerRFID has to pass
                // over it and return 12345.
                clp.Tags.Enqueue(new[] { 5, 999 });
                clp.Tags.Enqueue(new[] { 7, 12345 });
                Assert.Equal("OK", Clp.SetConfig(Id, "ir1", clp.Port, "usuario", "op", "senha", "segredo", "sensorAbertaCancela1", "1", "sensor1", "3", "idMip1000Rfid1", "7")["status"]);
                var config = Modules.Execute(Id, "GET_CONFIG", "config_id", "ir1");
                // idMip1000Rfid2 was not sent and reads back empty.
                Assert.Equal(new[] { "op", "1", "3", "7", "" }, new[] { config["usuario"], config["sensorAbertaCancela1"], config["sensor1"], config["idMip1000Rfid1"], config["idMip1000Rfid2"] });
                Assert.Equal("Biblioteca para interface CLP da Intelbras Remote", Modules.Execute(Id, "GET_INFO")["nome"]);

                Clp.Steps(Id, "ir1", "Cancela1 statusCancela FECHADO", "Cancela1 abrirCancela OK", "Cancela1 statusCancela ABERTO", "Cancela1 abrirCancela OK",
                    "Cancela1 fecharCancela OK", "Sensor1 statusSensor PRESENTE", "Sensor2 statusSensor AUSENTE", "Reset1 reset OK");
                var read = Clp.Execute(Id, "ir1", "Rfid1", "lerRFID");
                Assert.Equal(new[] { "OK", "S", "12345" }, new[] { read["result"], read["tag_presente"], read["tag"] });
                // Relays pulsed, in order: relay 1 for both opens, then relay 2 for the close and
                // relay 3 for the reset.
                Assert.Equal(new[] { 1, 1, 2, 3 }, clp.Relays);
                // The two pulses on relay 1 flipped input 1 on and then off again.
                Assert.False(clp.Inputs[0]);

                // Same settings but with the password errada, so the later requests fail at login.
                Clp.SetConfig(Id, "ir1", clp.Port, "usuario", "op", "senha", "errada", "sensorAbertaCancela1", "1");
                Assert.Contains("SENHA_INVALIDO", Clp.Execute(Id, "ir1", "Cancela1", "statusCancela").Error);
                Assert.NotNull(Clp.Execute(Id, "ir1", "Cancela1", "naoExiste").Error);
            }
        }
    }
}
