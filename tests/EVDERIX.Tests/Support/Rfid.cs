using Xunit;

namespace EVDERIX.Tests.Support
{
    /// <summary>The steps every RFID module's test shares.</summary>
    public static class Rfid
    {
        /// <summary>SET_CONFIG with these name, value pairs; GET_CONFIG gives them back and GET_INFO names the module.</summary>
        public static void Configure(string moduleId, string device, params string[] config)
        {
            var set = new string[config.Length + 2];
            set[0] = "device_id";
            set[1] = device;
            config.CopyTo(set, 2);
            Assert.Equal("OK", Modules.Execute(moduleId, "SET_CONFIG", set)["status"]);
            var stored = Modules.Execute(moduleId, "GET_CONFIG", "device_id", device);
            for (int i = 0; i < set.Length; i += 2)
                Assert.Equal(set[i + 1], stored[set[i]]);
            var info = Modules.Execute(moduleId, "GET_INFO", "device_id", device);
            Assert.Equal(new[] { moduleId, "RFID" }, new[] { info["id"], info["deviceType"] });
        }

        /// <summary>GET_PROPERTIES of the readers: leitura and timeout empty, reset 0.</summary>
        public static void AssertProperties(string moduleId, string device)
        {
            var properties = Modules.Execute(moduleId, "GET_PROPERTIES", "device_id", device);
            Assert.Equal(new[] { "", "", "0" }, new[] { properties["leitura"], properties["timeout"], properties["reset"] });
        }

        public static string Tag(string moduleId, string device, string key = "placa_cavalo")
        {
            return Modules.Execute(moduleId, "GET_TAG", "device_id", device)[key];
        }
    }
}
