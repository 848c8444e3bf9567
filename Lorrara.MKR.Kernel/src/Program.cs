using System;
using System.Threading;
using Lorrara.MKR.Kernel.QuartzKeep;
using Lorrara.MKR.Kernel.Utils;

namespace Lorrara.MKR.Kernel
{
    /// <summary>
    /// The kernel's start: opens the database (the first argument, else the setting) and keeps the environments
    /// running until Ctrl+C.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length > 0)
                Tools.DataBase = args[0];
            Tools.GetConnection();
            KeepFactory.Start();
            Tools.Log("MKR iniciado: " + Tools.DataBase);
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            KeepFactory.Stop();
        }
    }
}
