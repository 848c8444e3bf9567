/*
 * Tests the HTTP scale module against a simulated scale page on a free port. The module fetches
 * the page on each weight capture and reports the stability and the weight text. An address with
 * nothing listening yields an error.
 */
using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class BalancaToledo8540Tests
    {
        private const string Id = "{A34548D3-BAE6-4290-8535-3B4AB38FB48A}";

        public BalancaToledo8540Tests()
        {
            Modules.Load("Lorrara.EVDERIX.Balanca.Toledo8540.dll");
        }

        [Fact]
        public void ReadsEachWeightFromTheScalePage()
        {
            ModuleInfo.AssertInfo(Id, "Biblioteca de Comunicação com Balança Toledo 8540", "BALANCA");
            // The scale starts stable with weight 1234, and the test changes both fields between
            // captures.
            using (var scale = new Toledo8540(Modules.FreePort(), "1234"))
            {
                var ip = "127.0.0.1:" + scale.Port;
                Modules.Execute(Id, "SET_CONFIG", "device_id", "b1", "ip", ip);
                Assert.Equal(ip, Modules.Execute(Id, "GET_CONFIG", "device_id", "b1")["ip"]);

                var reply = Modules.Execute(Id, "CAPTURAR_PESO", "device_id", "b1");
                Assert.Equal(new[] { "Estável", "1234" }, new[] { reply["estado"], reply["peso"] });

                // The weight is passed as text, so the comma decimal 87,5 comes back unchanged.
                scale.Peso = "87,5";
                scale.Estavel = false;
                reply = Modules.Execute(Id, "CAPTURAR_PESO", "device_id", "b1");
                Assert.Equal(new[] { "Instável", "87,5" }, new[] { reply["estado"], reply["peso"] });
                Assert.Equal(new[] { "GET /MostraPeso.shtm", "GET /MostraPeso.shtm" }, scale.Requests);

                // A fresh free port has no listener, so the capture must fail with an error.
                Modules.Execute(Id, "SET_CONFIG", "device_id", "b1", "ip", "127.0.0.1:" + Modules.FreePort());
                Assert.NotNull(Modules.Execute(Id, "CAPTURAR_PESO", "device_id", "b1").Error);
            }
        }
    }
}
