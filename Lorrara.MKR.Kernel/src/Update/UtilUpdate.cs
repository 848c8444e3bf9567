/*
 * Helpers for an update flow that compares a local version with one published on an HTTP
 * repository. GetVersionServer downloads the server's versao.ini into the local folder as
 * versao_server.ini. Download reads the file list from that copy and fetches each file into a
 * folder named after the server version. UpdateFiles copies those files next to the executable and
 * records the version in versao.ini, which GetVersionLocal reads on the next check. Target paths
 * built from file-list entries go through CombineInside, which rejects any that resolve outside
 * their base directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Lorrara.MKR.Kernel.Model;
using CommonsUpdate;
using Lorrara.MKR.Kernel.Utils;

namespace Lorrara.MKR.Kernel.Update
{
    public class UtilUpdate
    {
        public const string PATH_DOWNLOAD = "Downloads";

        /// <summary>
        /// The repository base URL comes from the UrlRepositorio app setting, with the built-in
        /// address used when the key is absent.
        /// </summary>
        public static string URL_REPOSITORIO = System.Configuration.ConfigurationManager.AppSettings["UrlRepositorio"] ?? "http://repo.example:7777/atu/Outros/mkr/";
        
        public const string ARQUIVO_VERSAO = "versao.ini";

        public const string ARQUIVO_VERSAO_SERVER = "versao_server.ini";

        public static string GetPathTemporary() {
            return Path.Combine(Path.GetTempPath(), "mkr");
        }
        
        /// <summary>
        /// Without temporary the folder is Downloads\&lt;Guid&gt;, relative to the current working
        /// directory; with it, the folder is placed under the system temp folder's mkr subfolder.
        /// It is created before returning.
        /// </summary>
        public static string GetPathLocal(Ambiente process, bool temporary)
        {
            string dir = Path.Combine(PATH_DOWNLOAD, process.Guid);
            if(temporary)
                dir = Path.Combine(GetPathTemporary(), process.Guid);
            
            CreateDirectory(new DirectoryInfo(dir));
            return dir;
        }

        
        public static void CheckDirectoryDownload(bool temporary)
        {
            string dir = PATH_DOWNLOAD;
            if(temporary)
                dir = GetPathTemporary();
            
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
        }
        
        public static void CreateDirectory(DirectoryInfo dir)
        {
            // Recurses up to the root first, so every missing ancestor is created before its
            // child.
            if(dir.Parent != null) CreateDirectory(dir.Parent);
            if (!dir.Exists)
                dir.Create();
        }

        public static string GetVersionLocal(string path )
        {
            string version = string.Empty;
            string versionFilePath = Path.Combine(path,  ARQUIVO_VERSAO);
            if (File.Exists(versionFilePath))
            {
                IniFile ini = new IniFile(versionFilePath);

                // The local file uses section versao, key versao, as written by SaveVersionLocal;
                // a missing file yields an empty string.
                version = ini.IniReadValue("versao", "versao");
            }
            return version;
        }

        public static void SaveVersionLocal(string path, string version)
        {
            CreateDirectory(new DirectoryInfo(path));
            File.WriteAllText(Path.Combine(path, ARQUIVO_VERSAO), "[versao]\r\nversao=" + version + "\r\n");
        }

        public static string GetUrl(Ambiente configProcess ) {
            return Path.Combine(Path.Combine(Path.Combine(URL_REPOSITORIO,
                System.IO.Path.GetFileName(configProcess.ExecutablePath)), configProcess.IdEmpresa),
                configProcess.NmProcess);
        }

        /// <summary>
        /// Returns null on any failure, which UpdateMKR.Configure treats as not configured, and an
        /// empty string if the downloaded file is absent. The server copy is read from section
        /// INFO, key version, unlike the local file.
        /// </summary>
        public static string GetVersionServer(string url, string pathLocal)
        {
            try
            {
                string versionServer = string.Empty;

                WebClient wc = new WebClient();
                CheckProxy(wc);

                string urlVersao = Path.Combine(url, ARQUIVO_VERSAO);
                string urlVersaoSave = Path.Combine(pathLocal, ARQUIVO_VERSAO_SERVER);
                wc.DownloadFile(urlVersao, urlVersaoSave);

                if (File.Exists(urlVersaoSave))
                {
                    IniFile ini = new IniFile(urlVersaoSave);
                    versionServer = ini.IniReadValue("INFO", "version");
                }
                return versionServer;
            }
            catch (Exception ex)
            {
                Tools.Log("Error download: " + url + "(" + pathLocal + ")  -> " + ex.Message, ex);
                return null;
            }
        }

        /// <summary>
        /// Compares dot-separated numeric parts from the left, treating parts missing from
        /// versaoAtual as 0 and ignoring extra ones. For example, 1.2.10 against 1.2.9 gives true
        /// at the third part, and 1.2 against 1.2.1 gives false. A part that fails to convert makes
        /// the result true, so an empty versaoAtual from a missing versao.ini counts as older.
        /// </summary>
        public static bool VersaoMaiorAtual(string versao, string versaoAtual)
        {
            try
            {
                string[] partsVer = versao.Split('.');
                string[] partsAtu = versaoAtual.Split('.');

                for (int i = 0; i < partsVer.Length; i++)
                {
                    int v = Convert.ToInt32(partsVer[i]);
                    int a = 0;
                    if (i < partsAtu.Length)
                        a = Convert.ToInt32(partsAtu[i]);

                    if (a < v)
                        return true;

                    if (a > v)
                        return false;

                }
                return false;
            }
            catch
            {
                return true;
            }
        }

        public static bool Download(UpdateMKR process)
        {
            try
            {
                IniFile ini = null;
                string fulLPathVersaoServer = Path.Combine(process.pathLocal, ARQUIVO_VERSAO_SERVER);

                // The file list exists only after GetVersionServer has run for the same pathLocal,
                // so Download must follow Configure.
                if (!File.Exists(fulLPathVersaoServer))
                    return false;

                ini = new IniFile(fulLPathVersaoServer);
                process.files = UtilUpdate.LoadStringFiles(ini);

                string versionDir = CombineInside(process.pathLocal, process.versionServer);
                CreateDirectory(new DirectoryInfo(versionDir));

                WebClient wc = new WebClient();
                CheckProxy(wc);

                foreach (UpdateFile file in process.files)
                {
                    string filName = CombineInside(versionDir, file.local);
                    if (File.Exists(filName))
                        File.Delete(filName);

                    try
                    {
                        wc.DownloadFile(Path.Combine(process.urlServer, file.name), filName);
                    }
                    catch (WebException ex)
                    {
                        Tools.Log("Error download file: " +
                                    Path.Combine(process.urlServer, file.name) + "  -> " + ex.Message, ex);
                        // The first failed download stops the loop and leaves any files already
                        // fetched in the version folder.
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Tools.Log("Error check process download: " + process.ambiente.NmProcess + "  -> " + ex.Message, ex);
                return false;
            }
        }

        public static void CheckProxy(WebClient wc)
        {
            var config = Tools.GetConfig();
            // A proxy is set only when both address and port are configured, and a non-numeric
            // port throws here. Credentials are added only when a user name is present, with a
            // null domain replaced by an empty string.
            if (!string.IsNullOrEmpty(config.ProxyUrl) && !string.IsNullOrEmpty(config.ProxyPort))
            {
                WebProxy proxy = new WebProxy(config.ProxyUrl, Convert.ToInt32(config.ProxyPort));
                if (!string.IsNullOrEmpty(config.ProxyUser))
                    proxy.Credentials = new NetworkCredential(config.ProxyUser, config.ProxyPass, config.ProxyDomain ?? string.Empty);
                wc.Proxy = proxy;
            }
        }

        public static List<UpdateFile> LoadStringFiles(IniFile ini)
        {
            List<UpdateFile> files = new List<UpdateFile>();

            // Each key in section ARQUIVOS is a file name on the server, and its value is the
            // relative local path; an empty value or * keeps the same name.
            List<string> keys = ini.GetKeys("ARQUIVOS");
            foreach (string key in keys)
            {
                UpdateFile file = new UpdateFile();
                file.name = key;
                file.local = ini.IniReadValue("ARQUIVOS", key);

                if (string.IsNullOrEmpty(file.local) || file.local.Equals("*"))
                    file.local = file.name;
                
                files.Add(file);
            }
            return files;
        }
        
        //update files local

        public static bool UpdateFiles(UpdateMKR process) {
            try {
                // With no downloaded file list there is nothing to copy, and versao.ini is left
                // unchanged.
                if (process.files == null) return true;

                string mkrPath = Path.GetDirectoryName(process.ambiente.GetExecutabelPath());
                if (!Directory.Exists(mkrPath))
                    CreateDirectory(new DirectoryInfo(mkrPath));
                foreach (UpdateFile f in process.files) {
                    string local = CombineInside(mkrPath, f.local);
                    File.Copy(CombineInside(CombineInside(process.pathLocal, process.versionServer), f.local), local, true);
                }
                 
                // The version is saved only after every copy has succeeded, so a failed copy keeps
                // the old version and the next check retries.
                SaveVersionLocal(process.pathLocal, process.versionServer);

                return true;
            } catch (Exception ex) {
                Tools.Log("Error update files process: " + process.ambiente.NmProcess + "  -> " + ex.Message, ex);
            }

            return false;
        }

        
        
        /// <summary>
        /// Resolves relative against baseDir and throws IOException unless the result lies under
        /// baseDir, compared case-insensitively with a trailing separator. For example, base C:\d
        /// with ..\x resolves to C:\x and is rejected, and the separator stops C:\dx from passing
        /// as inside C:\d.
        /// </summary>
        private static string CombineInside(string baseDir, string relative) {
            string baseFull = Path.GetFullPath(baseDir);
            string full = Path.GetFullPath(Path.Combine(baseFull, relative));
            string prefix = baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFull : baseFull + Path.DirectorySeparatorChar;
            if (!full.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                throw new IOException("caminho fora do diretório de destino: " + relative);
            return full;
        }

        /// <summary>
        /// Configure runs before returning, so callers get an instance whose configured state is
        /// already set.
        /// </summary>
        public static AbstractUpdate LoadProcessUpdate (Ambiente a, Conexao conexao ) {
            AbstractUpdate procNew = AbstractUpdate.Get(a, conexao);
            procNew.Configure();
            return procNew;
        }
    }
}
