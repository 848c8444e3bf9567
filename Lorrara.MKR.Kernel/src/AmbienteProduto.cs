/*
 * Keeps one product environment's local copy in step with the repository folder the MUC names for
 * it. IsUpdate compares the repository version with the one saved locally, and CheckDownloadType
 * stops early when the repository cannot be reached. LimparLocal deletes local entries that differ
 * from the repository or are absent from it; Copiar then adds only what is missing, so it depends
 * on that cleaning having run first. Files count as equal by size and last write time, which
 * Copiar keeps on each copy, and SaveVersao records the version once the files are in place.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using CommonsUpdate.WSMucService;
using Lorrara.MKR.Kernel.Model;
using Lorrara.MKR.Kernel.Update;

namespace CommonsUpdate.Model
{
    /// <summary>
    /// A MUC environment of a product as installed here: in the local application data folder under
    /// mkr/&lt;nmAmbiente&gt;_&lt;connection&gt; (the environment's NmProcess), its version kept in Downloads/&lt;NmProcess&gt;.
    /// The repository is the folder that the MUC names for the version.
    /// </summary>
    public class AmbienteProduto
    {
        private readonly produtoFacede produto;
        private readonly ambienteProdutoFacade ambiente;
        private readonly Conexao conexao;

        public AmbienteProduto(produtoFacede produto, ambienteProdutoFacade ambiente, Conexao conexao)
        {
            this.produto = produto;
            this.ambiente = ambiente;
            this.conexao = conexao;
        }

        /// <summary>
        /// For example, environment "prod" on connection "MUC1" gives "prod_MUC1". This name is
        /// used for both the install folder and the version file, so each environment and
        /// connection pair stays apart.
        /// </summary>
        private string NmProcess { get { return ambiente.nmAmbiente + "_" + conexao.Descricao; } }

        private string PathVersao { get { return Path.Combine(UtilUpdate.PATH_DOWNLOAD, NmProcess); } }

        public bool IsUpdate()
        {
            // A null environment or an empty repository version means no update; otherwise there
            // is one only when the repository version is greater than the local one.
            return ambiente != null && !string.IsNullOrEmpty(ambiente.versaoRepositorio)
                && UtilUpdate.VersaoMaiorAtual(ambiente.versaoRepositorio, UtilUpdate.GetVersionLocal(PathVersao));
        }

        /// <summary>The repository must be a reachable folder (local or share).</summary>
        public void CheckDownloadType(StringBuilder log)
        {
            log.AppendLine("repositório " + GetPathRepo() + " versão " + ambiente.versaoRepositorio);
            // Throwing here ends the update before any local file is deleted or copied.
            if (!Directory.Exists(GetPathRepo()))
                throw new DirectoryNotFoundException("repositório não encontrado: " + GetPathRepo());
        }

        public string GetPathRepo()
        {
            return ambiente.caminhoRepositorio;
        }

        public string GetPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "mkr", NmProcess);
        }

        private static bool Same(string a, string b)
        {
            // A missing counterpart counts as different. Equality means the same length and UTC
            // write time, not the same content.
            return File.Exists(b) && new FileInfo(a).Length == new FileInfo(b).Length
                && File.GetLastWriteTimeUtc(a) == File.GetLastWriteTimeUtc(b);
        }

        /// <summary>Deletes from local the files that differ from the repository's and the folders it lacks.</summary>
        public void LimparLocal(string local, string repo, StringBuilder log)
        {
            foreach (var file in Directory.GetFiles(local))
                if (!Same(file, Path.Combine(repo, Path.GetFileName(file))))
                {
                    log.AppendLine("removendo " + file);
                    File.Delete(file);
                }
            foreach (var dir in Directory.GetDirectories(local))
            {
                var other = Path.Combine(repo, Path.GetFileName(dir));
                // Folders present on both sides are compared recursively; a local folder that the
                // repository lacks is removed with everything in it.
                if (Directory.Exists(other))
                    LimparLocal(dir, other, log);
                else
                {
                    log.AppendLine("removendo " + dir);
                    Directory.Delete(dir, true);
                }
            }
        }

        /// <summary>Copies the repository's files that local lacks, keeping their write time.</summary>
        public void Copiar(string repo, string local, StringBuilder log)
        {
            Directory.CreateDirectory(local);
            foreach (var file in Directory.GetFiles(repo))
            {
                var target = Path.Combine(local, Path.GetFileName(file));
                // Existing files are skipped, so a changed file is replaced only if LimparLocal
                // deleted it beforehand.
                if (File.Exists(target))
                    continue;
                log.AppendLine("copiando " + file);
                File.Copy(file, target);
                // Carrying over the write time makes Same see the file as unchanged on the next
                // run.
                File.SetLastWriteTimeUtc(target, File.GetLastWriteTimeUtc(file));
            }
            foreach (var dir in Directory.GetDirectories(repo))
                Copiar(dir, Path.Combine(local, Path.GetFileName(dir)), log);
        }

        /// <summary>Waits (10 s at most) until no program holds a file of path that the update replaces.</summary>
        public void ProcessCheck(string path, string basePath)
        {
            if (!Directory.Exists(path))
                return;
            // Each repository file under basePath is mapped to the same relative path under path:
            // "R\bin\a.dll" with basePath "R" gives path\bin\a.dll. Only files that already exist
            // locally are checked.
            foreach (var file in Directory.GetFiles(basePath, "*", SearchOption.AllDirectories)
                         .Select(f => Path.Combine(path, f.Substring(basePath.Length).TrimStart(Path.DirectorySeparatorChar))).Where(File.Exists))
                for (int i = 0; ; i++)
                    try
                    {
                        // An exclusive open throws IOException while another process holds the
                        // file.
                        using (File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
                        break;
                    }
                    catch (IOException)
                    {
                        // Failures at i = 0 through 9 each wait one second, and the eleventh
                        // failure throws, so a file gets about ten seconds to be released.
                        if (i == 10)
                            throw new IOException("arquivo em uso: " + file);
                        Thread.Sleep(1000);
                    }
        }

        public void SaveVersao()
        {
            UtilUpdate.SaveVersionLocal(PathVersao, ambiente.versaoRepositorio);
        }
    }
}
