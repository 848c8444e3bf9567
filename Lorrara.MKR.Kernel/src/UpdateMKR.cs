/*
 * Update strategy that fetches a process's files from the HTTP repository through UtilUpdate.
 * Configure resolves the local folder, both versions and the URL, and marks the instance
 * configured only when a server version was obtained. Until then IsUpdate, Prepare and Update
 * return false. The expected order is Configure, IsUpdate, Prepare to download into the version
 * folder, then Update to copy the files and record the version.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Lorrara.MKR.Kernel.Model;
using Lorrara.MKR.Kernel.Update;
using Lorrara.MKR.Kernel.Utils;

namespace Lorrara.MKR.Kernel
{
    public class UpdateMKR : AbstractUpdate
    {
        private bool isConfigure;
        public string pathLocal { get; set; }

        public string versionLocal { get; set; }

        public string urlServer { get; set; }

        public string versionServer { get; set; }

        public List<UpdateFile> files { get; set; }

        public override bool IsUpdate() {
            if (!isConfigure) return false;
            // An empty server version never triggers an update, whatever the local version is.
            return !string.IsNullOrEmpty(versionServer) && UtilUpdate.VersaoMaiorAtual(versionServer, versionLocal);
        }

        public override void Configure()
        {
            try
            {
                isConfigure = false;
                pathLocal = UtilUpdate.GetPathLocal(ambiente, false);
                versionLocal = UtilUpdate.GetVersionLocal(pathLocal);
                urlServer = UtilUpdate.GetUrl(ambiente);
                versionServer = UtilUpdate.GetVersionServer(urlServer, pathLocal);
                if(versionServer != null)
                    isConfigure = true;
            }
            catch (Exception ex)
            {
                Tools.Log("falha configurar ambiente atualização " + ambiente.NmProcess + ": " + ex.Message, ex);
                isConfigure = false;
            }
        }


        public override bool Prepare () {
            if(!isConfigure)
                return false;
            if(!UtilUpdate.Download(this))
                return false;
            return true;
        }

        public override bool Update() {
            if(!isConfigure)
                return false;
            if(!UtilUpdate.UpdateFiles(this))
                return false;
            return true;
        }

        public StringBuilder log = new StringBuilder();
        public override StringBuilder Logging {
            get { return log; }
            set { log = value; }
        }
    }
}
