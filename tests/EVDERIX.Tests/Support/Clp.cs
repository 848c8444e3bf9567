using Xunit;

namespace EVDERIX.Tests.Support
{
    /// <summary>EXECUTE on the sub-devices of a CLP module's worker instance (config_id).</summary>
    public static class Clp
    {
        public static Reply Execute(string moduleId, string config, string device, string action)
        {
            return Modules.Execute(moduleId, "EXECUTE", "config_id", config, "device_id", device, "action", action);
        }

        /// <summary>SET_CONFIG of a worker instance at 127.0.0.1:port, with more name, value pairs.</summary>
        public static Reply SetConfig(string moduleId, string config, int port, params string[] more)
        {
            var nameValues = new System.Collections.Generic.List<string> { "config_id", config, "device_id", config, "ip", "127.0.0.1", "porta", port.ToString() };
            nameValues.AddRange(more);
            return Modules.Execute(moduleId, "SET_CONFIG", nameValues.ToArray());
        }

        /// <summary>Runs "device action expectedResult" steps in order.</summary>
        public static void Steps(string moduleId, string config, params string[] steps)
        {
            foreach (var step in steps)
            {
                var part = step.Split(' ');
                Assert.Equal(part[2], Execute(moduleId, config, part[0], part[1])["result"]);
            }
        }
    }
}
