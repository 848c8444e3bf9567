/*
 * Tests the gate module built on the LPR camera. After configuration through IntelbrasLpr, opening
 * and closing the gate both succeed, and each pulses the camera's alarm output 0, 1, 0.
 */
using Devices;
using EVDERIX.Tests.Support;
using System.Drawing;
using Xunit;

namespace EVDERIX.Tests
{
    public class CancelaIntelbrasLPTests
    {
        private const string Id = "{BB153A48-89EA-1339-2E05-38FB4A8C0F47F}";

        public CancelaIntelbrasLPTests()
        {
            Modules.Load("Lorrara.EVDERIX.Cancela.IntelbrasLPR.dll");
        }

        [Fact]
        public void ConfigRoundTripsAndGateCommandsPulseTheAlarmOutput()
        {
            using (var camera = new LprCamera(Modules.FreePort(), "portaria", "segredo", IntelbrasLpr.Jpeg(8, 8, Color.Black), ""))
            {
                Assert.Equal("CANCELA", IntelbrasLpr.Configure(Id, "gate1", camera.Port, "portaria", "segredo", "0")["deviceType"]);

                Assert.True(Modules.Execute(Id, "ABRIR_CANCELA", "device_id", "gate1").Success);
                Assert.Equal(new[] { 0, 1, 0 }, camera.AlarmOut);
                Assert.True(Modules.Execute(Id, "FECHAR_CANCELA", "device_id", "gate1").Success);
                // Closing repeats the same pulse as opening, so AlarmOut grows by one more 0, 1,
                // 0.
                Assert.Equal(new[] { 0, 1, 0, 0, 1, 0 }, camera.AlarmOut);
            }
        }
    }
}
