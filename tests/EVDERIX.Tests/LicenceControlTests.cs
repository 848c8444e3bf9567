/*
 * Exercises the licence component in two ways. The configuration dialog must write the licence
 * settings to licc.info, beside the executable, only in encrypted form. A licence server that
 * refuses validation must make ValidarLicenca throw, while a device module still accepts
 * configuration and still calls the server. Both tests use the same licence file, and the first
 * puts the usual configuration back through Modules.WriteLicenceConfig.
 */
using EVDERIX.Tests.Support;
using LicenceControl.Helper;
using LicenceControl.Tools;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace EVDERIX.Tests
{
    public class LicenceControlTests
    {
        private static readonly string LicenceFile = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "licc.info");

        [Fact]
        public void ConfigLicDialogWritesTheEncryptedLicenceConfiguration()
        {
            // Starts with no file, so the assertions read only what the dialog writes.
            File.Delete(LicenceFile);
            try
            {
                using (var dialog = new ConfigLic())
                {
                    dialog.Show();
                    dialog.txtChaveLicenca.Text = "CHAVE-1";
                    dialog.txtNmProduto.Text = "EVDERIX";
                    dialog.txtCdEmpresa.Text = "42";
                    dialog.txtUrlMus.Text = Modules.Mus.Url;
                    dialog.btnOk.PerformClick();
                    Assert.Equal(DialogResult.OK, dialog.DialogResult);
                }
                var text = CriptoUtil.DecryptFromFile(LicenceFile);
                Assert.Contains("<ChaveLicenca>CHAVE-1</ChaveLicenca>", text);
                Assert.Contains("<CdEmpresa>42</CdEmpresa>", text);
                // The key must not appear in the raw file; it can only be read through
                // CriptoUtil's decryption.
                Assert.DoesNotContain("CHAVE-1", File.ReadAllText(LicenceFile));
            }
            finally
            {
                // Runs even when an assertion fails, so later tests find the shared licence
                // configuration restored.
                Modules.WriteLicenceConfig(Path.GetDirectoryName(LicenceFile));
            }
        }

        [Fact]
        public void LicenceServerRefusalStopsValidationButNotTheDeviceConfiguration()
        {
            Modules.WriteLicenceConfig(Path.GetDirectoryName(LicenceFile));
            var error = Assert.Throws<LicenceException>(() => LicenceHelper.ValidarLicenca());
            // The message names the server operation that refused.
            Assert.Equal("Licença recusada: consultarLicenca", error.Message);

            Modules.Load("Lorrara.EVDERIX.CancelaVID.dll");
            const string id = "{CF9B17A3-9571-473B-A9B7-BFEDFA98F969}";
            // Cleared under the same lock the list is later read with, so only calls caused by the
            // two commands below are counted.
            lock (Modules.Mus.Calls) Modules.Mus.Calls.Clear();
            Assert.Equal("OK", Modules.Execute(id, "SET_CONFIG", "device_id", "lic1", "config_id", "c9", "ip", "127.0.0.1:1")["status"]);
            Assert.Equal("OK", Modules.Execute(id, "SET_INATIVO", "device_id", "lic1", "config_id", "c9")["status"]);
            // Waits up to 10 s for at least two server calls, because they arrive after Execute
            // returns.
            Modules.Until(() => Modules.Mus.Calls.Count >= 2, 10000);
            lock (Modules.Mus.Calls)
            {
                // The module still queries the licence and reports the removal on SET_INATIVO. The
                // DoesNotContain check shows that no ativarDispositivo call is made.
                Assert.Contains(Modules.Mus.Calls, c => c.StartsWith("consultarLicenca?") && c.Contains("TipoValidacaoUsuario=VOLUME_CADASTRO"));
                Assert.Contains(Modules.Mus.Calls, c => c.StartsWith("removerDispositivo?") && c.Contains("NmDispositivo=c9"));
                Assert.DoesNotContain(Modules.Mus.Calls, c => c.StartsWith("ativarDispositivo"));
            }
        }
    }
}
