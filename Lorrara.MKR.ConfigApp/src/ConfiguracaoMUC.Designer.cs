namespace Lorrara.MKR.ConfigApp
{
    using CommonsUpdate;
    using CommonsUpdate.WSMucService;
    using Lorrara.MKR.Kernel.Utils;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    public class ConfiguracaoMUC : Form
    {
        private TextBox edServidor;
        private Button btnSalvar;
        private Button simpleButton1;
        private ComboBox cbAmbiente;
        private Label label1;
        private Label label2;
        private Label label3;
        private MaskedTextBox edGrupo;
        private IContainer components = null;

        public ConfiguracaoMUC()
        {
            this.InitializeComponent();
        }

        private void Init()
        {
            ConfigAmbienteMUC urlConfig = ServiceHelper.GetConfigAmbienteMUC();

            this.edServidor.Text = urlConfig.URL;
            this.edGrupo.Text = urlConfig.Grupo.ToString();
            this.cbAmbiente.Text = urlConfig.Ambiente;
        }

        private bool ValidarCampos()
        {
            bool ok = true;

            if (String.IsNullOrEmpty(this.edServidor.Text))
            {
                MessageBox.Show("Informe o servidor da conexão.");
                this.edServidor.Focus();
                ok = false;
            }

            if (String.IsNullOrEmpty(this.cbAmbiente.Text))
            {
                if (ok)
                    MessageBox.Show("Informe o ambiente do MUC.");

                if (ok)
                    this.cbAmbiente.Focus();

                ok = false;
            }

            // Valida se ambiente é válido mesmo
            if (ok)
            {
                try
                {
                    produtoFacede[] Produtos = ServiceHelper.GetProdutos(ServiceHelper.GetUserName(), Convert.ToInt32(this.edGrupo.Text), this.edServidor.Text);

                    bool achouAmbiente = false;

                    if (Produtos != null)
                    {
                        foreach (produtoFacede produto in Produtos)
                        {
                            if (produto.nome == UtilMkr.GetProduct())
                            {
                                if ((produto.ambientes != null) && (produto.ambientes.Length > 0))
                                {
                                    if (produto.ambientes.Count(x => x.nmAmbiente == this.cbAmbiente.Text) > 0)
                                    {
                                        achouAmbiente = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (!achouAmbiente)
                    {
                        ok = false;
                        MessageBox.Show("Ambiente informado não foi encontrado no MUC. Por favor verifique!");
                    }
                }
                catch (Exception e)
                {
                    ok = false;
                    MessageBox.Show("Falha ao verificar ambiente no MUC: " + e.Message);
                }
            }

            return ok;
        }

        private void Salvar()
        {
            if (!this.ValidarCampos())
                return;

            ConfigAmbienteMUC urlConfig = new ConfigAmbienteMUC();
            urlConfig.URL = this.edServidor.Text;
            urlConfig.Grupo = Convert.ToDecimal(this.edGrupo.Text);
            urlConfig.Ambiente = this.cbAmbiente.Text;

            ServiceHelper.SaveConfigAmbienteMUC(urlConfig);

            this.DialogResult = DialogResult.OK;

            this.Fechar();
        }

        private void ConexaoConfiguracao_Load(object sender, EventArgs e)
        {
            this.Init();
        }

        private void Fechar()
        {
            this.Close();
        }

        private void ConexaoConfiguracao_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.Fechar();
            }
            else if (e.KeyCode == Keys.F10)
            {
                this.Salvar();
            }
        }

        private void btnSalvar_Click(object sender, EventArgs e)
        {
            this.Salvar();
        }

        private void CarregarAmbiente()
        {
            try
            {
                produtoFacede[] Produtos = ServiceHelper.GetProdutos(ServiceHelper.GetUserName(), Convert.ToInt32(this.edGrupo.Text), this.edServidor.Text);

                produtoFacede produtoSelecionado = null;

                if (Produtos != null)
                {
                    foreach (produtoFacede produto in Produtos)
                    {
                        if (produto.nome == UtilMkr.GetProduct())
                        {
                            if ((produto.ambientes != null) && (produto.ambientes.Length > 0))
                            {
                                produtoSelecionado = produto;
                                break;
                            }
                        }
                    }
                }

                if (produtoSelecionado != null)
                {
                    this.cbAmbiente.Items.Clear();

                    foreach (ambienteProdutoFacade ambiente in produtoSelecionado.ambientes)
                        this.cbAmbiente.Items.Add(ambiente.nmAmbiente);

                    if (this.cbAmbiente.Items.Count > 0)
                        this.cbAmbiente.SelectedIndex = 0;

                }
                else
                    MessageBox.Show("Não foi encontrato ambiente no endereço informado. Por favor verifique!");


            }
            catch (Exception e)
            {
                MessageBox.Show("Falha ao obter a lista de ambientes: " + e.Message);
                return;
            }
        }

        private void simpleButton1_Click(object sender, EventArgs e)
        {
            this.CarregarAmbiente();
        }

        public static void ShowDialog(string assemblyPath)
        {
            CommonsUpdate.ServiceHelper.currentDirectory = assemblyPath;

            ConfiguracaoMUC f = new ConfiguracaoMUC();
            f.TopMost = true;
            f.StartPosition = FormStartPosition.CenterScreen;
            f.ShowInTaskbar = true;
            f.ShowDialog();

            // Restiruir permissões no diretorio
            try
            {
                CommonsUpdate.Util.GrantAccess(assemblyPath, false);
            }
            catch { }

            try
            {
                CommonsUpdate.Util.GrantAccess(new DirectoryInfo(assemblyPath).Parent.FullName, false);
            }
            catch { }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnSalvar = new Button();
            this.edServidor = new TextBox();
            this.cbAmbiente = new ComboBox();
            this.simpleButton1 = new Button();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.edGrupo = new MaskedTextBox();
            this.SuspendLayout();

            this.btnSalvar.Location = new Point(219, 86);
            this.btnSalvar.Name = "btnSalvar";
            this.btnSalvar.Size = new Size(141, 22);
            this.btnSalvar.TabIndex = 4;
            this.btnSalvar.Text = "Salvar";
            this.btnSalvar.Click += new EventHandler(this.btnSalvar_Click);

            this.edServidor.Location = new Point(71, 12);
            this.edServidor.Name = "edServidor";
            this.edServidor.Size = new Size(289, 20);
            this.edServidor.TabIndex = 0;

            this.cbAmbiente.Location = new Point(71, 60);
            this.cbAmbiente.Name = "cbAmbiente";
            this.cbAmbiente.Size = new Size(148, 21);
            this.cbAmbiente.TabIndex = 3;

            this.simpleButton1.Location = new Point(177, 34);
            this.simpleButton1.Name = "simpleButton1";
            this.simpleButton1.Size = new Size(137, 22);
            this.simpleButton1.TabIndex = 2;
            this.simpleButton1.Text = "Carregar Ambiente";
            this.simpleButton1.Click += new EventHandler(this.simpleButton1_Click);

            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new Size(46, 13);
            this.label1.TabIndex = 10;
            this.label1.Text = "Servidor";

            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 36);
            this.label2.Name = "label2";
            this.label2.Size = new Size(36, 13);
            this.label2.TabIndex = 11;
            this.label2.Text = "Grupo";

            this.label3.AutoSize = true;
            this.label3.Location = new Point(12, 60);
            this.label3.Name = "label3";
            this.label3.Size = new Size(51, 13);
            this.label3.TabIndex = 12;
            this.label3.Text = "Ambiente";

            this.edGrupo.Location = new Point(71, 36);
            this.edGrupo.Mask = "00000";
            this.edGrupo.Name = "edGrupo";
            this.edGrupo.Size = new Size(100, 20);
            this.edGrupo.TabIndex = 1;

            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(372, 121);
            this.Controls.Add(this.edGrupo);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnSalvar);
            this.Controls.Add(this.edServidor);
            this.Controls.Add(this.cbAmbiente);
            this.Controls.Add(this.simpleButton1);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfiguracaoMUC";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Ambiente Atualização MUC";
            this.Load += new EventHandler(this.ConexaoConfiguracao_Load);
            this.KeyDown += new KeyEventHandler(this.ConexaoConfiguracao_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
