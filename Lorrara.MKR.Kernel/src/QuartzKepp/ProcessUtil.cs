/*
 * Static helpers to start a child process and to find a running process again by pid. Start builds
 * the ProcessStartInfo with working directory, environment and optional stdin redirection, and
 * wraps any failure with context. The two Load overloads confirm a pid by process name or by start
 * time, returning null on no match or error. The private helpers use WMI to read parent pids and
 * collect a process with its descendants.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.IO.Pipes;
using System.Management;

namespace Lorrara.MKR.Kernel.QuartzKepp
{
    public class ProcessUtil
    {

        internal static Process Start(string fileName, string arguments, Boolean isShutdown, String workingDirectory, EventHandler processExit, Dictionary<string,string> environments)
        {
            Process process = null;
            // When fileName is not an existing file, only its bare name is passed, so the system
            // search can resolve it.
            var p = new ProcessStartInfo(File.Exists(fileName) ? fileName : Path.GetFileName(fileName))
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                WorkingDirectory = string.IsNullOrEmpty(workingDirectory) || !Directory.Exists(workingDirectory) ? Path.GetDirectoryName(fileName) : workingDirectory,
                RedirectStandardInput = false
            };

            // environments must not be null. Entries override or add to the variables the child
            // inherits from this process.
            foreach(var env in environments)
            {
                p.EnvironmentVariables[env.Key] = env.Value;
            }

            p.Arguments = arguments;

            if (isShutdown)
            {
                // Redirecting stdin lets the caller write to the child's StandardInput.
                p.RedirectStandardInput = true;
            }

            try
            {
                process = new Process();
                process.StartInfo = p;

                if(processExit != null)
                {
                    // Exited is raised only when EnableRaisingEvents is true, so it is enabled
                    // only when a handler is given. Adding a null handler below does nothing.
                    process.EnableRaisingEvents = true;
                }
                process.Exited += processExit;

                process.Start();

                Console.WriteLine(" -> iniciado processo no ID: " + process.Id.ToString() +" - "+fileName);
            }
            catch (Exception error)
            {
                process = null;
                // The rethrown exception carries the file name, folder and arguments, with the
                // original error as InnerException.
                throw new Exception("Erro ao iniciar processo " + Path.GetFileName(fileName) + ": " + error.Message + "\nPath:" + Path.GetDirectoryName(fileName) + " " + p.Arguments, error);
            }
            return process;
        }

        /// <summary>
        /// ProcessName has no ".exe" extension, so fileName must be the bare name to match. The
        /// comparison is case-insensitive. Any error yields null.
        /// </summary>
        internal static Process Load(int pid, string fileName)
        {
            Process process = null;
            if (pid != 0)
            {
                try
                {
                    if (Process.GetProcesses().Any(x => x.Id == pid && x.ProcessName.ToUpper().Equals(fileName.ToUpper())))
                    {
                        process = Process.GetProcesses().First(x => x.Id == pid && x.ProcessName.ToUpper().Equals(fileName.ToUpper()));
                    }
                }
                catch (Exception)
                {
                }


            }
            return process;
        }

        internal static Process Load(int pid, DateTime start)
        {

            Process process = null;
            if (pid != 0)
            {
                try
                {

                    foreach(var p in Process.GetProcesses().Where(x=>x.Id==pid))
                    {
                        // Truncation toward zero accepts start times less than one second apart
                        // either way. A difference of 0.8 s or -0.5 s gives 0 and matches, while
                        // 1.2 s gives 1 and is rejected.
                        if(Convert.ToInt32(Math.Truncate((p.StartTime - start).TotalSeconds))== 0)
                        {
                            process = p;
                            break;
                        }
                    }


                }
                catch (Exception)
                {
                }


            }
            return process;
        }

        /// <summary>
        /// Queries WMI Win32_Process by pid for ParentProcessId. It returns 0 when the process is
        /// gone or the query fails.
        /// </summary>
        private static int GetParentProcessId(Process p)
        {
            int parentPid = 0;
            try
            {
                var mo = new ManagementObject("win32_process.handle='" + p.Id + "'");
                mo.Get();
                parentPid = Convert.ToInt32(mo["ParentProcessId"]);
            }
            catch (Exception e)
            {
                Console.WriteLine("Processo " + p.Id.ToString() + " nao encontrado: " + e.ToString());
                parentPid = 0;
            }

            return parentPid;
        }


        /// <summary>
        /// Depth-first recursion over plist: descendants are added to output before their parent,
        /// so the root comes last. Each level queries WMI once per process in plist.
        /// </summary>
        private static void GetProcessAndChildren(Process[] plist, Process parent, List<Process> output,
                    int indent)
        {
            // Loop through the given process list
            foreach (Process p in plist)
            {
                // Find possible processes who's parent ID is 
                // the given process
                if (GetParentProcessId(p) == parent.Id)
                {
                    // Attempt to spawn child's children
                    GetProcessAndChildren(plist, p, output, indent + 1);
                }
            }

            // output the parent for good measure
            output.Add(parent);
        }
    }
}
