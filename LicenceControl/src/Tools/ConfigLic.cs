/*
 * A fixed-size dialog, built in code, that collects the licence settings. On OK it validates the
 * required fields and packs them into a Configuracao. That object is serialized to XML, encrypted
 * with the machine-bound key, and written to the file named by LicenceHelper.GetConfigFileName. It
 * then sets Util.ConfigExecuted and closes with DialogResult.OK. Cancel closes without writing
 * anything.
 */
using LicenceControl.Entity;
using LicenceControl.Helper;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LicenceControl.Tools
{
    /// <summary>
    /// Asks for the licence configuration and writes it, encrypted, to licc.info beside the program.
    /// </summary>
    public class ConfigLic : Form
    {
        /// <summary>
        /// Public fields, so code outside the form can prefill or read the text boxes.
        /// </summary>
        public readonly TextBox txtChaveLicenca = new TextBox();
        public readonly TextBox txtNmProduto = new TextBox();
        public readonly TextBox txtCdEmpresa = new TextBox();
        public readonly TextBox txtLogin = new TextBox();
        public readonly TextBox txtSenha = new TextBox { UseSystemPasswordChar = true };
        public readonly TextBox txtCaminhoLicenca = new TextBox();
        public readonly TextBox txtUrlMus = new TextBox();
        public readonly Button btnOk = new Button { Text = "OK" };
        /// <summary>
        /// Cancel closes the modal dialog through its DialogResult alone. OK has no DialogResult
        /// and closes only when btnOk_Click sets one.
        /// </summary>
        public readonly Button btnCancelar = new Button { Text = "Cancelar", DialogResult = DialogResult.Cancel };

        public ConfigLic()
        {
            Text = "Configuração de Licença";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 290);
            // Enter presses OK, and Esc presses Cancelar.
            AcceptButton = btnOk;
            CancelButton = btnCancelar;

            var campos = new[]
            {
                Tuple.Create("Chave da Licença", txtChaveLicenca), Tuple.Create("Produto", txtNmProduto),
                Tuple.Create("Código da Empresa", txtCdEmpresa), Tuple.Create("Login", txtLogin),
                Tuple.Create("Senha", txtSenha), Tuple.Create("Caminho da Licença", txtCaminhoLicenca),
                Tuple.Create("URL do MUS", txtUrlMus)
            };
            // Row i sits at y = 12 + 32·i. The last box (i = 6) ends at 12 + 192 + 22 = 226, above
            // the buttons at 250. Labels start 3 pixels lower so their text lines up with the
            // boxes.
            for (int i = 0; i < campos.Length; i++)
            {
                Controls.Add(new Label { Text = campos[i].Item1, Location = new Point(12, 15 + i * 32), AutoSize = true });
                campos[i].Item2.SetBounds(140, 12 + i * 32, 265, 22);
                Controls.Add(campos[i].Item2);
            }
            btnOk.SetBounds(240, 250, 80, 28);
            btnCancelar.SetBounds(325, 250, 80, 28);
            btnOk.Click += btnOk_Click;
            Controls.Add(btnOk);
            Controls.Add(btnCancelar);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            int cdEmpresa;
            // Key and product must be non-blank, and the company code must parse as an int. Login,
            // password, path and URL may be empty.
            if (string.IsNullOrWhiteSpace(txtChaveLicenca.Text) || string.IsNullOrWhiteSpace(txtNmProduto.Text) ||
                !int.TryParse(txtCdEmpresa.Text, out cdEmpresa))
            {
                MessageBox.Show("Informe a chave, o produto e o código da empresa.", "Licença", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // DialogResult is not set, so the dialog stays open for correction.
                return;
            }

            // Key, product and URL are trimmed; login, password and path are stored exactly as
            // typed.
            var configuracao = new Configuracao
            {
                ChaveLicenca = txtChaveLicenca.Text.Trim(),
                NmProduto = txtNmProduto.Text.Trim(),
                CdEmpresa = cdEmpresa,
                Login = txtLogin.Text,
                Senha = txtSenha.Text,
                CaminhoLicenca = txtCaminhoLicenca.Text,
                UrlMus = txtUrlMus.Text.Trim()
            };
            // An existing file is overwritten. Any exception from serialization, key lookup or
            // writing escapes the click handler, and the dialog stays open.
            CriptoUtil.CryptoToFile(LicenceHelper.GetConfigFileName(), Util.LoadXmlFromObject(configuracao).OuterXml);
            // Set before closing so code after ShowDialog can tell that a configuration was
            // written.
            Util.ConfigExecuted = true;
            DialogResult = DialogResult.OK;
        }
    }
}
