/*
 * Lets the user edit the proxy settings and a table of Conexao records, then writes both back. On
 * load, Carregar builds the DataTable listParameters, binds it to the grid and fills it from the
 * proxy config and the Conexao table. Salvar stores the proxy fields first, then replaces every
 * stored Conexao with the grid rows that pass its checks. F10 or the button saves, and Escape
 * closes without saving. Descricao can be typed only on the grid's new row.
 */
using Lorrara.MKR.Kernel.Model;
using Lorrara.MKR.Kernel.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Lorrara.MKR.ConfigApp
{
    public class Config : Form
    {
        /// <summary>
        /// This table is the grid's data source and is shared by Carregar and Salvar. Its column
        /// names must match the keys those two methods index rows by.
        /// </summary>
        private DataTable listParameters;
        private TextBox txtUrl;
        private TextBox txtPorta;
        private GroupBox groupControl1;
        private Button simpleButton1;
        private Label labelControl4;
        private Label labelControl3;
        private Label labelControl2;
        private TextBox txtSenha;
        private TextBox txtUsuario;
        private Label labelControl1;
        private GroupBox groupControl2;
        private Label label1;
        private TextBox txtDominio;
        private DataGridView dataGridView1;
        private IContainer components = null;

        public Config()
        {
            InitializeComponent();
        }

        /// <summary>
        /// configGrid must run first: it creates the table and binds it before any row is added.
        /// </summary>
        private void Carregar()
        {
            configGrid();

            SQLite.SQLiteConnection conn = Lorrara.MKR.Kernel.Utils.Tools.GetConnection();
            Lorrara.MKR.Kernel.Model.Configuracao conf = Lorrara.MKR.Kernel.Utils.Tools.GetConfig();

            this.txtUrl.Text = conf.ProxyUrl;
            this.txtPorta.Text = conf.ProxyPort;
            this.txtUsuario.Text = conf.ProxyUser;
            this.txtSenha.Text = conf.ProxyPass;
            this.txtDominio.Text = conf.ProxyDomain;

            // Rows are added in Descricao order, so the grid opens sorted by description.
            foreach (Conexao c in conn.Table<Conexao>().OrderBy(x=>x.Descricao))
            {
                DataRow r = listParameters.NewRow();
                r["Descricao"] = c.Descricao;
                r["Url"] = c.Url;
                r["Grupo"] = c.Grupo;
                r["Tempo"] = c.Tempo;
                r["Ativo"] = c.Ativo;
                listParameters.Rows.Add(r);
            }
        }

        /// <summary>
        /// Builds a fresh table on every call. Grupo and Tempo are typed as int and Ativo as bool,
        /// so the grid checks what is typed and shows a check box for Ativo.
        /// </summary>
        private void configGrid()
        {
            listParameters = new DataTable();
     
            DataColumn columnTipo = new DataColumn("Descricao");         
            listParameters.Columns.Add(columnTipo);

            columnTipo = new DataColumn("Url");           
            listParameters.Columns.Add(columnTipo);

            columnTipo = new DataColumn("Grupo", typeof(int));            
            listParameters.Columns.Add(columnTipo);

            columnTipo = new DataColumn("Tempo", typeof(int));           
            listParameters.Columns.Add(columnTipo);

            columnTipo = new DataColumn("Ativo", typeof(bool));            
            listParameters.Columns.Add(columnTipo);

            dataGridView1.DataSource = listParameters;

            // Grid columns are created from the table only once DataSource is set, so these
            // lookups by name have to follow the binding.
            dataGridView1.Columns["Descricao"].HeaderText = "Descrição";
            dataGridView1.Columns["Descricao"].Width = 75;
            dataGridView1.Columns["Url"].HeaderText = "Endereço";
            dataGridView1.Columns["Url"].Width = 150;      
            dataGridView1.Columns["Grupo"].HeaderText = "Grupo";
            dataGridView1.Columns["Grupo"].Width = 42;
            dataGridView1.Columns["Tempo"].HeaderText = "Tempo";
            dataGridView1.Columns["Tempo"].Width = 40;
            dataGridView1.Columns["Ativo"].HeaderText = "Ativo";
            dataGridView1.Columns["Ativo"].Width = 37;
        }

        /// <summary>
        /// Shows the form's state during saving: proxy settings go through SetConfig before the try
        /// block, so they stay saved even if the Conexao update fails. The form then stays open
        /// with the error shown and DialogResult unset.
        /// </summary>
        private void Salvar()
        {

            Lorrara.MKR.Kernel.Model.Configuracao conf = Lorrara.MKR.Kernel.Utils.Tools.GetConfig();
            conf.ProxyUrl = this.txtUrl.Text;
            conf.ProxyPort = this.txtPorta.Text;
            conf.ProxyUser = this.txtUsuario.Text;
            conf.ProxyPass = this.txtSenha.Text;
            conf.ProxyDomain = this.txtDominio.Text;

            Lorrara.MKR.Kernel.Utils.Tools.SetConfig(conf);

            try
            {
                SQLite.SQLiteConnection db = Lorrara.MKR.Kernel.Utils.Tools.GetConnection();

                // Existing records are read into a list before any change, so each one can be
                // deleted later.
                List<Conexao> lista = new List<Conexao>();
                foreach (Conexao conn in db.Table<Conexao>())
                    lista.Add(conn);


                List<Conexao> listNew = new List<Conexao>();

                if (listParameters.Rows.Count > 0)
                {
                    foreach (DataRow dr in listParameters.Rows)
                    {
                        // Rows whose Descricao is blank or only spaces are dropped and not saved.
                        if ((dr["Descricao"] != null) && (!String.IsNullOrEmpty(dr["Descricao"].ToString().Trim())))
                        {
                            // A row is skipped if an already accepted row has the same Descricao,
                            // or the same Url and the same Grupo (an empty Grupo counts as 0).
                            // Example: rows "A" (Url u, Grupo 1) and "B" (Url u, Grupo 1) give
                            // only "A".
                            if (!listNew.Exists(x => x.Descricao == dr["Descricao"].ToString() ||
                                (x.Url == dr["Url"].ToString() && x.Grupo == ((dr["Tempo"] != null) && (DBNull.Value != dr["Grupo"]) ? Convert.ToInt32(dr["Grupo"]) : 0))))
                            {
                                Conexao conn = new Conexao();
                                conn.Descricao = dr["Descricao"] as String;
                                // Empty cells become false or 0 here, so the record never holds a
                                // database null for these fields.
                                conn.Ativo = (dr["Ativo"]!=null && DBNull.Value!=dr["Ativo"] && (Convert.ToBoolean(dr["Ativo"])));                       
                                conn.Grupo = (dr["Grupo"] != null) && (DBNull.Value != dr["Grupo"]) ? Convert.ToInt32(dr["Grupo"]) : 0;                       
                                conn.Tempo = (dr["Tempo"] != null) && (DBNull.Value != dr["Tempo"]) ? Convert.ToInt32(dr["Tempo"]) : 0;
                                conn.Url = dr["Url"] as String;     
                                
                                listNew.Add(conn);
                            }
                        }
                    }

                    // Deletes all records and then inserts the kept ones, so the table ends up
                    // holding exactly the grid contents. A row removed from the grid is removed
                    // from storage.
                    foreach (Conexao conn in lista)
                        db.Delete(conn);

                    foreach (Conexao conn in listNew)
                        db.Insert(conn);
                }
                else
                {
                    // An empty grid clears the stored records.
                    foreach (Conexao conn in lista)
                        db.Delete(conn);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Falha ao salvar conexões: " + ex.Message + "\nStackTrace: " + ex.StackTrace);
                return;
            }

            // Reached only when the records were saved without an exception.
            DialogResult = DialogResult.OK;
            this.Close();

        }

        #region Métodos do Form

        private void Config_Load(object sender, EventArgs e)
        {
            Carregar();
        }

        private void simpleButton1_Click(object sender, EventArgs e)
        {
            Salvar();
        }

        /// <summary>
        /// Keys reach the form here even while a child control has focus, because KeyPreview is set
        /// in InitializeComponent.
        /// </summary>
        private void Config_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F10)
            {
                Salvar();
            }
            else if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        #endregion

        /// <summary>
        /// Keeps Descricao read-only on rows that already exist, so only the new row can set it.
        /// </summary>
        private void dataGridView1_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (this.dataGridView1.Rows[e.RowIndex].IsNewRow)
            {
                this.dataGridView1.Rows[e.RowIndex].Cells["Descricao"].ReadOnly = false;                
            }
            else
            {
                this.dataGridView1.Rows[e.RowIndex].Cells["Descricao"].ReadOnly = true;               
            }
        }

        /// <summary>
        /// Rebinding rebuilds the grid rows and their ReadOnly flags, so every existing row is
        /// locked again after each binding.
        /// </summary>
        private void dataGridView1_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (!row.IsNewRow)
                {
                    row.Cells["Descricao"].ReadOnly = true;                   
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.txtUrl = new TextBox();
            this.txtPorta = new TextBox();
            this.groupControl1 = new GroupBox();
            this.label1 = new Label();
            this.txtDominio = new TextBox();
            this.labelControl4 = new Label();
            this.labelControl3 = new Label();
            this.labelControl2 = new Label();
            this.txtSenha = new TextBox();
            this.txtUsuario = new TextBox();
            this.labelControl1 = new Label();
            this.simpleButton1 = new Button();
            this.groupControl2 = new GroupBox();
            this.dataGridView1 = new DataGridView();
            this.groupControl1.SuspendLayout();
            this.groupControl2.SuspendLayout();
            ((ISupportInitialize)this.dataGridView1).BeginInit();
            this.SuspendLayout();

            this.txtUrl.Location = new Point(61, 24);
            this.txtUrl.Name = "txtUrl";
            this.txtUrl.Size = new Size(190, 21);
            this.txtUrl.TabIndex = 0;

            this.txtPorta.Location = new Point(61, 50);
            this.txtPorta.Name = "txtPorta";
            this.txtPorta.Size = new Size(61, 21);
            this.txtPorta.TabIndex = 1;

            this.groupControl1.Controls.Add(this.label1);
            this.groupControl1.Controls.Add(this.txtDominio);
            this.groupControl1.Controls.Add(this.labelControl4);
            this.groupControl1.Controls.Add(this.labelControl3);
            this.groupControl1.Controls.Add(this.labelControl2);
            this.groupControl1.Controls.Add(this.txtSenha);
            this.groupControl1.Controls.Add(this.txtUsuario);
            this.groupControl1.Controls.Add(this.labelControl1);
            this.groupControl1.Controls.Add(this.txtUrl);
            this.groupControl1.Controls.Add(this.txtPorta);
            this.groupControl1.Location = new Point(12, 12);
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Size = new Size(256, 168);
            this.groupControl1.TabIndex = 2;
            this.groupControl1.TabStop = false;
            this.groupControl1.Text = "Proxy";

            this.label1.Location = new Point(5, 132);
            this.label1.Name = "label1";
            this.label1.Size = new Size(50, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Dominio";

            this.txtDominio.Location = new Point(61, 129);
            this.txtDominio.Name = "txtDominio";
            this.txtDominio.Size = new Size(155, 21);
            this.txtDominio.TabIndex = 8;

            this.labelControl4.Location = new Point(5, 105);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new Size(50, 13);
            this.labelControl4.TabIndex = 7;
            this.labelControl4.Text = "Senha";

            this.labelControl3.Location = new Point(5, 79);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new Size(50, 13);
            this.labelControl3.TabIndex = 6;
            this.labelControl3.Text = "Usuário";

            this.labelControl2.Location = new Point(5, 53);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new Size(34, 18);
            this.labelControl2.TabIndex = 5;
            this.labelControl2.Text = "Porta";

            this.txtSenha.Location = new Point(61, 102);
            this.txtSenha.Name = "txtSenha";
            this.txtSenha.Size = new Size(155, 21);
            this.txtSenha.TabIndex = 4;

            this.txtUsuario.Location = new Point(61, 76);
            this.txtUsuario.Name = "txtUsuario";
            this.txtUsuario.Size = new Size(155, 21);
            this.txtUsuario.TabIndex = 3;

            this.labelControl1.Location = new Point(5, 27);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new Size(53, 13);
            this.labelControl1.TabIndex = 2;
            this.labelControl1.Text = "Endereço";

            this.simpleButton1.Location = new Point(162, 354);
            this.simpleButton1.Name = "simpleButton1";
            this.simpleButton1.Size = new Size(106, 40);
            this.simpleButton1.TabIndex = 2;
            this.simpleButton1.Text = "Salvar (F10)";
            this.simpleButton1.Click += new EventHandler(this.simpleButton1_Click);

            this.groupControl2.Controls.Add(this.dataGridView1);
            this.groupControl2.Location = new Point(12, 186);
            this.groupControl2.Name = "groupControl2";
            this.groupControl2.Size = new Size(416, 148);
            this.groupControl2.TabIndex = 3;
            this.groupControl2.TabStop = false;
            this.groupControl2.Text = "Conexões MUC - Lorrara Update Client";

            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new Point(14, 20);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new Size(391, 122);
            this.dataGridView1.TabIndex = 15;
            this.dataGridView1.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.dataGridView1_CellBeginEdit);
            this.dataGridView1.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(this.dataGridView1_DataBindingComplete);

            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.WhiteSmoke;
            this.ClientSize = new Size(459, 406);
            this.Controls.Add(this.groupControl2);
            this.Controls.Add(this.simpleButton1);
            this.Controls.Add(this.groupControl1);
            this.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Config";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Configuração";
            this.Load += new EventHandler(this.Config_Load);
            this.KeyDown += new KeyEventHandler(this.Config_KeyDown);
            this.groupControl1.ResumeLayout(false);
            this.groupControl1.PerformLayout();
            this.groupControl2.ResumeLayout(false);
            ((ISupportInitialize)this.dataGridView1).EndInit();
            this.ResumeLayout(false);
        }
    }
}
