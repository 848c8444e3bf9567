/*
 * Stateless static helpers for install folders. They log to the console with a timestamp, turn
 * objects into BinaryFormatter bytes and back, clear and copy folder trees, read the free space of
 * the drive holding a path, and add a Windows access rule for everyone. Each call stands alone.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;

namespace CommonsUpdate
{
    /// <summary>
    /// File and folder helpers of the updaters.
    /// </summary>
    public class Util
    {
        public static void LogConsole(string texto, Exception ex = null)
        {
            // With ex, appends ": " and ex.ToString(), which includes the stack trace.
            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + texto + (ex != null ? ": " + ex : ""));
        }

        public static byte[] ObjectToByteArray(object obj)
        {
            using (var ms = new MemoryStream())
            {
                // Every object in the graph must be marked [Serializable], as produtoFacede is;
                // otherwise Serialize throws.
                new BinaryFormatter().Serialize(ms, obj);
                return ms.ToArray();
            }
        }

        public static object ByteArrayToObject(byte[] data)
        {
            using (var ms = new MemoryStream(data))
                return new BinaryFormatter().Deserialize(ms);
        }

        /// <summary>Deletes everything inside the folder and keeps the folder.</summary>
        public static void ClearDirectory(string path)
        {
            var dir = new DirectoryInfo(path);
            // Files go first, then each subfolder with its whole tree. An exception stops partway
            // and leaves the remaining entries in place.
            foreach (var f in dir.GetFiles())
                f.Delete();
            foreach (var d in dir.GetDirectories())
                d.Delete(true);
        }

        public static void CreateDirectory(DirectoryInfo dir)
        {
            dir.Create();
        }

        /// <summary>Copies the files of source over destination, and its subfolders when copySubDirs.</summary>
        public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs, StringBuilder log)
        {
            var dir = new DirectoryInfo(sourceDirName);
            if (!dir.Exists)
                throw new DirectoryNotFoundException("diretório não encontrado: " + sourceDirName);
            // An existing destination is fine, and CopyTo with true overwrites files that are
            // already there.
            Directory.CreateDirectory(destDirName);
            foreach (var file in dir.GetFiles())
            {
                log?.AppendLine("copiando " + file.FullName);
                file.CopyTo(Path.Combine(destDirName, file.Name), true);
            }
            // Subfolders recurse with copySubDirs true, so one top-level true copies the whole
            // tree.
            if (copySubDirs)
                foreach (var sub in dir.GetDirectories())
                    DirectoryCopy(sub.FullName, Path.Combine(destDirName, sub.Name), true, log);
        }

        /// <summary>Free bytes on the drive (mount) that holds the path.</summary>
        public static long GetDriverSize(string path)
        {
            var full = Path.GetFullPath(path);
            // The longest matching root wins. On Linux, a path under mount "/data" picks "/data"
            // over "/". First() throws when no drive name prefixes the path.
            var drive = DriveInfo.GetDrives().Where(d => full.StartsWith(d.Name, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(d => d.Name.Length).First();
            return drive.AvailableFreeSpace;
        }

        /// <summary>Gives everyone full control of the folder (and what it holds, when recursive). Windows ACLs only.</summary>
        public static void GrantAccess(string path, bool recursive = true)
        {
            // Any platform other than Win32NT returns without changing anything.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return;
            var dir = new DirectoryInfo(path);
            var security = dir.GetAccessControl();
            // NoPropagateInherit passes the rule to immediate child files and folders only, not to
            // deeper levels.
            var inherit = recursive ? InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit : InheritanceFlags.None;
            // WorldSid is the Everyone group.
            security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                FileSystemRights.FullControl, inherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
            // Writes the ACL back. Until this call the rule exists only in the in-memory copy.
            dir.SetAccessControl(security);
        }
    }
}
