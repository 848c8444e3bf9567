/*
 * Forces a full garbage collection, with pending finalizers run between two collections so the
 * objects they release are collected too. Then, on Windows NT, it asks the OS to trim the process
 * working set; -1 for both sizes requests that trim.
 */
namespace Lorrara.EVDERIX.Lib
{
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

    public class MemoryManagement
    {
        [DllImport("kernel32.dll")]
        private static extern int SetProcessWorkingSetSize(IntPtr process,
        int minimumWorkingSetSize, int maximumWorkingSetSize);

        public void FlushMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle,
                                         -1, -1);
            }
        }
    }
}
