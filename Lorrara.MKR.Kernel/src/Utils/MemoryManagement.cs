/*
 * Frees managed memory and then asks Windows to trim the working set of the current process.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Lorrara.MKR.Kernel.Utils
{
    public class MemoryManagement
    {
        public MemoryManagement()
        {
            
        }
        
        [DllImport("kernel32.dll",EntryPoint="SetProcessWorkingSetSize")]
        private static extern int SetProcessWorkingSetSize(IntPtr process,int minimumWorkingSetSize,int maximumWorkingSetSize);
 
        public void FlushMemory()
        {
            // The second collection reclaims objects whose finalizers ran during the wait.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // Passing -1 for both sizes tells Windows to remove as many pages as possible from
                // the working set.
                SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
            }
        }        
    }
}
