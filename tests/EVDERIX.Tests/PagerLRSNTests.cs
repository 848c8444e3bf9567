/*
 * Tests the pager module against a local stub that accepts one user and password and knows a fixed
 * set of pager ids. The first test stores a configuration, checks that each field reads back, and
 * checks that SET_VIBRATION logs in and pages pager 22 with the configured vibration type. The
 * second test shows that a wrong password fails at login and an unknown pager id fails the status
 * check, with no page sent in either case.
 */
using Devices;
using EVDERIX.Tests.Support;
using System.Linq;
using Xunit;

namespace EVDERIX.Tests
{
    public class PagerLRSNTests
    {
        private const string Id = "{D7FE1FD9-922A-425B-5E05-3150BA8C0BA7D}";

        public PagerLRSNTests()
        {
            Modules.Load("Lorrara.EVDERIX.Pager.LRSN.dll");
        }

        [Fact]
        public void ConfigRoundTripsAndPagerVibrates()
        {
            using (var server = new LrsnPager(Modules.FreePort(), "recepcao", "s&nha", "17", "22"))
            {
                // The name/value pairs are kept in one array so the loop below can compare each
                // stored value by its name. The & in the password exercises XML escaping.
                var config = new[] { "ip", "127.0.0.1", "porta", server.Port.ToString(), "usuario", "recepcao", "senha", "s&nha", "tipoVibracao", "Flash30Sec" };
                Assert.Equal("OK", Modules.Execute(Id, "SET_CONFIG", new[] { "device_id", "p1" }.Concat(config).ToArray())["status"]);
                var stored = Modules.Execute(Id, "GET_CONFIG", "device_id", "p1");
                // Steps by two: config[i] is a name and config[i + 1] is its expected value.
                for (int i = 0; i < config.Length; i += 2)
                    Assert.Equal(config[i + 1], stored[config[i]]);
                var info = Modules.Execute(Id, "GET_INFO");
                Assert.Equal(new[] { Id, "Biblioteca de comunicação com Pager de protocolo LRSN" }, new[] { info["id"], info["nome"] });

                Assert.Equal("OK", Modules.Execute(Id, "SET_VIBRATION", "device_id", "p1", "pager_id", "22")["result"]);
                Assert.Equal(new[] { "22 Flash30Sec" }, server.Pages);
                // The login element is the first message the stub received, with & escaped as
                // &amp; inside the XML attribute.
                Assert.Equal("<Login user=\"recepcao\" passwd=\"s&amp;nha\" services=\"NetPage\" />", server.Received[0]);
            }
        }

        [Fact]
        public void RefusedLoginAndUnknownPagerGiveErrors()
        {
            // Only pager 17 exists here, and the accepted password is certa.
            using (var server = new LrsnPager(Modules.FreePort(), "recepcao", "certa", "17"))
            {
                var port = server.Port.ToString();
                Modules.Execute(Id, "SET_CONFIG", "device_id", "p2", "ip", "127.0.0.1", "porta", port, "usuario", "recepcao", "senha", "errada", "tipoVibracao", "Flash30Sec");
                Assert.Equal("Não foi possivel realizar login no serviço dos Pagers. Result Code: ELOGIN",
                    Modules.Execute(Id, "SET_VIBRATION", "device_id", "p2", "pager_id", "17").Error);

                // Reconfigured with the right password so that the next failure comes from the
                // pager lookup and not from the login.
                Modules.Execute(Id, "SET_CONFIG", "device_id", "p2", "ip", "127.0.0.1", "porta", port, "usuario", "recepcao", "senha", "certa", "tipoVibracao", "Flash30Sec");
                Assert.Equal("Erro ao verificar status do Pager. Pager: 99 Result Code: EINVAL",
                    Modules.Execute(Id, "SET_VIBRATION", "device_id", "p2", "pager_id", "99").Error);
                // Neither failure paged anything.
                Assert.Empty(server.Pages);
            }
        }
    }
}
