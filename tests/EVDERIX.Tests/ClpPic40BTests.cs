using Devices;
using EVDERIX.Tests.Support;
using System.Threading;
using Xunit;

namespace EVDERIX.Tests
{
    public class ClpPic40BTests
    {
        private const string Id = "{F6BF9D04-3D67-4543-83A3-7B232F2AEA6E}";

        public ClpPic40BTests()
        {
            Modules.Load("Lorrara.EVDERIX.Clp.Pic40B.dll");
        }

        [Fact]
        public void CommandsSwitchOutputsAndEveryReplyCarriesAllStatuses()
        {
            using (var clp = new Pic40Clp(Modules.FreePort(), "10000001"))
            using (var other = new Pic40Clp(Modules.FreePort(), "01000000"))
            {
                Assert.Equal("OK", Clp.SetConfig(Id, "pic1", clp.Port)["status"]);
                Assert.Equal(clp.Port.ToString(), Modules.Execute(Id, "GET_CONFIG", "config_id", "pic1")["porta"]);
                Assert.Equal("CLP", Modules.Execute(Id, "GET_INFO")["deviceType"]);

                // Semaforo_2 green also opens Cancela1 and switches the other lights off.
                var devices = Clp.Execute(Id, "pic1", "Semaforo_2", "abrirSemaforo")["devices"];
                foreach (var status in new[] { "Semaforo_2:ABERTO", "Semaforo_1:FECHADO", "Cancela1:ABERTO", "Sensor_1:AUSENTE", "Sensor_2:PRESENTE", "Sensor_8:AUSENTE" })
                    Assert.Contains(status, devices);
                Clp.Steps(Id, "pic1", "Cancela1 statusCancela ABERTO", "Sensor_2 statusSensor PRESENTE", "Reset1 reset ");
                Assert.Equal(new[] { "SM51a", "SM21a", "SM10a", "SM30a", "SM40a", "SM10a", "SM20a", "SM50a" }, clp.Commands);
                Assert.Contains("Cancela1:FECHADO", Clp.Execute(Id, "pic1", "Cancela2", "abrirCancela")["devices"]);

                Clp.SetConfig(Id, "pic1", other.Port);
                Assert.Equal("AUSENTE", Clp.Execute(Id, "pic1", "Sensor_2", "statusSensor")["result"]);
                Assert.Contains("Abrir", Clp.Execute(Id, "pic1", "Cancela1", "Abrir").Error);

                // A reply later than the 350 ms pause is asked for again once the cached one is old.
                other.ReplyDelay = 500;
                Thread.Sleep(1100);
                Assert.Equal("AUSENTE", Clp.Execute(Id, "pic1", "Sensor_2", "statusSensor")["result"]);
            }
        }
    }
}
