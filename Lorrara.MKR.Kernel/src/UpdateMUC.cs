/*
 * Update strategy driven by the cached product environment data and an AmbienteProduto helper.
 * Configure finds the matching environment in the product cache and sets base and backup folders
 * under the temp mkr folder. Prepare stages a full copy in base from the installed files, then
 * applies LimparLocal and a copy from the repository, and backs up the installed files when there
 * is space. Update copies base over the installed folder, restores the backup if that copy fails,
 * and saves the version. Prepare must succeed before Update, since Update copies whatever base
 * holds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Text;
using CommonsUpdate;
using CommonsUpdate.Model;
using CommonsUpdate.WSMucService;
using log4net;
using Lorrara.MKR.Kernel.Model;
using Lorrara.MKR.Kernel.Update;
using Lorrara.MKR.Kernel.Utils;

namespace Lorrara.MKR.Kernel {
    public class UpdateMUC: AbstractUpdate {
        public produtoFacede Produto;

        public StringBuilder log = new StringBuilder();


        public ambienteProdutoFacade AmbienteMuc;
        private AmbienteProduto _ambPrd;

        /// <summary>
        /// 200 × 1024 × 1024 = 209,715,200 bytes, the free space required before a backup is taken.
        /// </summary>
        public const long BYTES_200_MB = 200 * 1024 * 1024;


        private Conexao conexao = null;

        public UpdateMUC(Conexao conexao) {
            this.conexao = conexao;
        }

        public override StringBuilder Logging {
            get { return log; }
            set { log = value; }
        }

        public string tempPath { get; set; }
        public string basePath { get; set; }
        public string backupPath { get; set; }

        public override bool IsUpdate() {
            if (!isConfigure) {
                CommonsUpdate.Util.LogConsole("   ignorado por não estar configurado (UpdateMUC.IsUpdate)");
                return false;
            }
            return _ambPrd.IsUpdate();
        }
        
        /// <summary>
        /// backupOk is set in Prepare and read in Update; it is true only when a full backup copy
        /// finished in the current Prepare.
        /// </summary>
        bool isConfigure = false;
        bool backupOk = false;
        public override void Configure() {
            isConfigure = false;
            tempPath = UtilUpdate.GetPathLocal(ambiente, true);
            basePath = Path.Combine(tempPath, "base");
            backupPath = Path.Combine(tempPath, "backup");

            AmbienteMuc = ProdutoHelper.GetAmbiente(ambiente, out Produto);
            _ambPrd = new AmbienteProduto(Produto, AmbienteMuc, conexao);
            

            // Whether the instance counts as configured depends on a matching environment being
            // found in the cache for this process name.
            if (AmbienteMuc != null && ambiente != null && _ambPrd != null) {
                isConfigure = true;
            } else {
                CommonsUpdate.Util.LogConsole("updateMuc: Não foi possível configurar ambiente atualização " + ambiente.NmProcess);
                if (AmbienteMuc == null)
                    CommonsUpdate.Util.LogConsole(" updateMuc: Configure: AmbienteMuc nulo" );
                if (ambiente == null)
                    CommonsUpdate.Util.LogConsole(" updateMuc: Configure: ambiente nulo" );
                if (_ambPrd == null)
                    CommonsUpdate.Util.LogConsole(" updateMuc: Configure: _ambPrd nulo");
            }
        }


        /// <summary>
        /// With an exception, the message and stack trace of each exception in its inner chain go
        /// into the log buffer, not just the outermost one.
        /// </summary>
        void Log(string texto, Exception ex = null) {
            if (ex != null) {
                Tools.Log(texto, ex);
                log.AppendLine(texto);
                for (Exception e = ex; e != null; e = e.InnerException) {
                    log.AppendLine (e.Message);
                    log.AppendLine (e.StackTrace);
                }
            } else {
                Tools.Log(texto, null);
                log.AppendLine(texto);
            }
        }

        public override bool Prepare() {
            if (!isConfigure) return false;
            try {
                Log("Verificar atualização ambiente: " + basePath);
                // With no update pending, Prepare returns false without touching the folders.
                if (_ambPrd.IsUpdate()) {
                    log.AppendLine("Obtendo lista de arquivos");
                    _ambPrd.CheckDownloadType(log);

                    string repoPath = _ambPrd.GetPathRepo();
                    Tools.Log ("limpar/criar diretorio local: " + new DirectoryInfo (basePath).FullName);
                    // The base folder is emptied or created, so staging starts from an empty
                    // folder.
                    if (Directory.Exists(basePath)) {
                        log.AppendLine("limpando diretório base "+basePath);
                        CommonsUpdate.Util.ClearDirectory(basePath);
                    }
                    else {
                        log.AppendLine("criando diretório base "+basePath);
                        CommonsUpdate.Util.CreateDirectory(new DirectoryInfo(basePath));
                    }

                    // Reset on each run so that a backup from an earlier run is never restored.
                    backupOk = false;
                    // Free space is measured for backupPath's drive; below the threshold the run
                    // goes on without a backup.
                    bool sizeOk = IsMinSize ( backupPath );
                    
                    if ( sizeOk ) {
                        if (Directory.Exists(backupPath)) {
                            log.AppendLine("limpando diretório backup " + backupPath);
                            CommonsUpdate.Util.ClearDirectory(backupPath);
                        } else {
                            log.AppendLine("criando diretório backup "+backupPath);
                            CommonsUpdate.Util.CreateDirectory(new DirectoryInfo(backupPath));
                        }
                    } else {
                        log.AppendLine("IGNORADO backup pois não há espaço minimo livre (200MB):" + backupPath);
                    }
                    
                    Log("Preparar repo path: " + repoPath);
                    if (Directory.Exists(_ambPrd.GetPath())) {
                        Log("iniciar copia base local: " + _ambPrd.GetPath());
                        // Base starts as a copy of the installed files, which LimparLocal and
                        // Copiar then adjust against the repository path.
                        CommonsUpdate.Util.DirectoryCopy(_ambPrd.GetPath(), basePath, true, log);
                        if (sizeOk) {
                            Log("iniciar backup da base local em: " + backupPath);
                            CommonsUpdate.Util.DirectoryCopy(_ambPrd.GetPath(), backupPath, true, log);
                            backupOk = true;
                        }
                    }  else {
                        log.AppendLine ("diretório local de execução não encontrado, cópia local e de backup ignorado");
                    }

                    Log("limpar arquivos locais diferentes: " + basePath);
                    // The cleanup runs before the repository copy, so the copy lands on the
                    // already cleaned staging folder.
                    _ambPrd.LimparLocal(basePath, repoPath, log);
                    Log("iniciar copia do repositorio");
                    _ambPrd.Copiar(repoPath, basePath, log);
                    return true;
                }
            } catch (Exception ex) {
                Tools.Log("Error update files process: " + ambiente.NmProcess + "  -> " + ex.Message, ex);
            }
            return false;
        }

        bool IsMinSize (string path) {
            return CommonsUpdate.Util.GetDriverSize(path) >= BYTES_200_MB;
        }
        
        public override bool Update() {
            if (!isConfigure) return false;
            try {
                Log ("verificar processos em execução em: " + _ambPrd.GetPath ());
                // ProcessCheck receives both the installed and staged paths before any installed
                // file is overwritten.
                _ambPrd.ProcessCheck (_ambPrd.GetPath(), basePath );
                
                try {
                    Log("iniciar atualização local");
                    CommonsUpdate.Util.DirectoryCopy(basePath, _ambPrd.GetPath(), true, log);
                }catch(Exception ex){
                    Log("falha ao realizar cópia local: " + ex.Message, ex);
                    // When a backup exists it is copied back and a new exception wrapping the
                    // original is thrown; either way the outer catch logs it and Update returns
                    // false.
                    if (backupOk) {
                        Log("Voltando backup");
                        
                        CommonsUpdate.Util.DirectoryCopy(backupPath, _ambPrd.GetPath(), true, log);
                        throw new Exception ("volta de backup concluída", ex);
                    }
                    throw;
                }
                
                // Permission changes are best-effort; a failure here does not fail the update.
                try {
                    CommonsUpdate.Util.GrantAccess(_ambPrd.GetPath());
                } catch {
                }

                Tools.Log("salvar versão " + AmbienteMuc.versaoRepositorio);
               // The version is saved only after the staged files were copied over the
               // installation.
               _ambPrd.SaveVersao();

                try {
                    // Clearing the temp folder removes the staging and backup copies; a failure to
                    // clear is ignored.
                    CommonsUpdate.Util.ClearDirectory(tempPath);
                } catch {

                }
            } catch (Exception ex) {
                Tools.Log("Error update files process: " + ambiente.NmProcess + "  -> " + ex.Message, ex);
                return false;
            }
            return true;
        }


 
    }
}
