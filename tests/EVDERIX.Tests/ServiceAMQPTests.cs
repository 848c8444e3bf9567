using AmqpBroker;
using Devices;
using EVDERIX.Tests.Support;
using System;
using Xunit;

namespace EVDERIX.Tests
{
    public class ServiceAMQPTests
    {
        [Fact]
        public void RequestsOnTheQueueGetTheirRepliesOnTheResponseQueue()
        {
            var port = Modules.FreePort();
            var address = "amqp://evx:segredo@127.0.0.1:" + port;
            using (new Broker(port, "evx", "segredo", "portaria"))
            using (var gate = new Vid8Gate(Modules.FreePort(), "admin", "admin"))
            using (var service = new Service(new[] { "Lorrara.EVDERIX.CancelaVID.dll" }, "--connectToAMQP", "--AMQPHost", "127.0.0.1",
                "--AMQPPort", port.ToString(), "--AMQPUser", "evx", "--AMQPPassword", "segredo", "--AMQPQueueName", "portaria"))
            {
                const string module = "\"module\":{\"moduleId\":\"{CF9B17A3-9571-473B-A9B7-BFEDFA98F969}\"}";
                var timeout = TimeSpan.FromSeconds(30);

                var resources = Client.Request(address, "portaria", "{\"name\":\"GET_RESOURCES\"," + module + "}", timeout);
                Assert.Contains("\\\"@device_type\\\":\\\"CANCELA\\\"", resources);

                var set = Client.Request(address, "portaria", "{\"name\":\"SET_CONFIG\"," + module + ",\"device\":{\"deviceId\":\"p1\"},\"parameters\":{\"ip\":\"127.0.0.1:" + gate.Port + "\",\"saida\":\"1\",\"tempo\":3,\"usuario\":\"admin\",\"senha\":\"admin\"}}", timeout);
                Assert.Equal("{\"status\":\"OK\"}", set);
                Assert.Equal("{\"status\":\"FECHADO\"}", Client.Request(address, "portaria", "{\"name\":\"GET_STATUS\"," + module + ",\"device\":{\"deviceId\":\"p1\"}}", timeout));

                Assert.Equal("{\"hasException\":\"EVDERIX Error: Dispositivo não Informado\"}", Client.Request(address, "portaria", "{\"name\":\"GET_STATUS\"," + module + "}", timeout));
            }
        }
    }
}
