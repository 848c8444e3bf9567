using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace EVDERIX.Tests.Support
{
    /// <summary>The pymodbus stand-in (stubs/modbus/server.py) on a free port, with the writes it printed.</summary>
    public class ModbusServer : IDisposable
    {
        private readonly Process process;
        public readonly int Port = Modules.FreePort();
        public readonly List<string> Writes = new List<string>();

        /// <summary>values: "co:ADDR=V,V..." or "hr:ADDR=V,V...".</summary>
        public ModbusServer(params string[] values)
        {
            var info = new ProcessStartInfo("/usr/bin/python3", Path.Combine(Modules.Root, "stubs", "modbus", "server.py") + " " + Port + " " + string.Join(" ", values))
            { UseShellExecute = false, RedirectStandardOutput = true };
            process = Process.Start(info);
            Assert.Equal("ready", process.StandardOutput.ReadLine());
            new System.Threading.Thread(() =>
            {
                string line;
                while ((line = process.StandardOutput.ReadLine()) != null)
                    lock (Writes) Writes.Add(line);
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit(5000);
        }
    }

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
