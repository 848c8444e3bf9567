/*
 * Shows, in a text box, the command line built from a file and a list of Parametro: environment
 * part, then file, then the trimmed arguments. When the file's bare name is found on the path, the
 * file is shown as a change to its folder, a line break and the bare name. Escape closes the
 * window.
 */
namespace Lorrara.MKR.ConfigApp
{
    using Lorrara.MKR.Kernel.Model;
    using Lorrara.MKR.Kernel.Utils;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    public class ArgumentsView : Form
    {
        private IContainer components = null;
        private RichTextBox memoEdit1;

        public ArgumentsView(string file, List<Parametro> parameters)
        {
            InitializeComponent();

            if (UtilMkr.ExistsOnPath(Path.GetFileName(file)))
            {
                // Example: "C:\app\run.exe" becomes "cd C:\app\  \n run.exe". The name is removed
                // from the path with Replace, so every place it occurs is removed.
                file = "cd " + file.Replace(Path.GetFileName(file), "") + " \n " + Path.GetFileName(file);
            }
            memoEdit1.Text = string.Format("{0} {1} {2}",
                Tools.GetEnvironments(parameters),
                file,
                Tools.GetArguments(parameters).Trim());
        }

        /// <summary>
        /// Handled on KeyUp at form level. This works while the text box has focus because
        /// KeyPreview is set.
        /// </summary>
        private void ArgumentsView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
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
            this.memoEdit1 = new RichTextBox();
            this.SuspendLayout();

            this.memoEdit1.Dock = DockStyle.Fill;
            this.memoEdit1.Location = new Point(0, 0);
            this.memoEdit1.Margin = new Padding(4);
            this.memoEdit1.Name = "memoEdit1";
            this.memoEdit1.Size = new Size(0x498, 128);
            this.memoEdit1.TabIndex = 0;
            this.memoEdit1.Text = "";

            this.AutoScaleDimensions = new SizeF(8f, 16f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(0x498, 0x80);
            this.Controls.Add(this.memoEdit1);
            this.KeyPreview = true;
            this.Margin = new Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ArgumentsView";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Argumentos";
            this.KeyUp += new KeyEventHandler(this.ArgumentsView_KeyUp);
            this.ResumeLayout(false);
        }
    }
}
