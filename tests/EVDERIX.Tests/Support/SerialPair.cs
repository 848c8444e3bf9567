using System;
using System.Diagnostics;
using System.IO;

namespace EVDERIX.Tests.Support
{
    /// <summary>
    /// A socat pty pair: the driver's `porta` on one end, a device stand-in on the other. Mono's SerialPort opens
    /// a pty only with out/stubs/libserialpty.so preloaded (the test command sets LD_PRELOAD).
    /// </summary>
    public class SerialPair : IDisposable
    {
        private readonly Process socat;
        public readonly string DriverPort, DevicePort;

        public SerialPair()
        {
            var dir = Path.Combine(Modules.WorkDir, "pty-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            DriverPort = Path.Combine(dir, "driver");
            DevicePort = Path.Combine(dir, "device");
            socat = Process.Start(new ProcessStartInfo("socat", string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", DriverPort, DevicePort))
            { UseShellExecute = false });
            Modules.Until(() => File.Exists(DriverPort) && File.Exists(DevicePort), 5000);
        }

        public void Dispose()
        {
            try { socat.Kill(); socat.WaitForExit(2000); } catch { }
        }
    }
}
