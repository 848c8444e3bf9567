// Stand-in: the devices the drivers talk to. Starts the device kind named on the command line.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Devices
{
    public static class Program
    {
        /// <summary>
        /// `Devices.exe <kind> <port> [args...]`: kind is a device class of this assembly that has a
        /// static Start(string[] args) returning IDisposable; it runs until the process is stopped.
        /// </summary>
        public static int Main(string[] args)
        {
            var kinds = typeof(Program).Assembly.GetTypes().Where(t => t.GetMethod("Start", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string[]) }, null) != null);
            var kind = args.Length == 0 ? null : kinds.FirstOrDefault(t => t.Name.Equals(args[0], StringComparison.OrdinalIgnoreCase));
            if (kind == null)
            {
                Console.Error.WriteLine("usage: Devices.exe <kind> <port> [args...]; kinds: " + string.Join(", ", kinds.Select(t => t.Name)));
                return 1;
            }
            using ((IDisposable)kind.GetMethod("Start", new[] { typeof(string[]) }).Invoke(null, new object[] { args.Skip(1).ToArray() }))
            {
                Console.WriteLine(kind.Name + " listening on 127.0.0.1:" + args[1]);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
