/*
 * Shows an HTML string in a window filled by a docked WebBrowser control; the constructor builds
 * the controls before assigning DocumentText, so the browser exists when the content arrives.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TesteBalanca
{
    public class Browser : Form
    {
        public Browser(string conteudo)
        {
            InitializeComponent();
            this.webBrowser1.DocumentText = conteudo;
        }


        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private WebBrowser webBrowser1;

        private void InitializeComponent()
        {
            this.webBrowser1 = new WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = DockStyle.Fill;
            this.webBrowser1.Location = new Point(0, 0);
            this.webBrowser1.MinimumSize = new Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new Size(430, 348);
            this.webBrowser1.TabIndex = 0;
            // 
            // Browser
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(430, 348);
            this.Controls.Add(this.webBrowser1);
            this.Name = "Browser";
            this.Text = "Brownser";
            this.ResumeLayout(false);

        }

    }
}
