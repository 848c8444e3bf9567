/*
 * Reads and writes a remote module's serial-port and network settings through RemoteProcessClient
 * service calls. On load, and on the GetConfig button, a GET_CONFIG request carrying only the
 * device id is sent, and the reply's fields are copied into the controls. The Set Config button
 * sends SET_CONFIG with every field serialized as param elements. Both requests target the module
 * in _moduleId at the address in endereco, and both store their request XML in Util.xmlCommand,
 * which the XML button shows in a Browser window.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using TesteBalanca.RemoteDevice;
using System.ServiceModel;
using System.Xml;
using System.Collections.Generic;

namespace TesteBalanca
{
    public class SetConfigPainelIndoo : Form
    {
        /// <summary>
        /// Service address. It must be assigned before the form loads, because the Load handler
        /// calls GetConfig at once and builds the endpoint from it.
        /// </summary>
        public string endereco;
        private RemoteProcessClient remoteProcess;
        private DataRequest dataReq;
        public readonly string _moduleId;

        public SetConfigPainelIndoo(string moduleId)
        {
            InitializeComponent();
            _moduleId = moduleId;

        }

        private void GetConfig()
        {
            try
            {
                // A new client is created for each call and closed after the reply is read. Any
                // failure, including an unset address, lands in the catch, which only shows the
                // message.
                remoteProcess = new RemoteProcessClient("BasicHttpBinding_IRemoteProcess", new EndpointAddress(endereco));
                dataReq = new DataRequest();
                dataReq.action = "GET_CONFIG";
                dataReq.resourceId = _moduleId;
                // Each request carries a fresh GUID as its id.
                string guid = System.Guid.NewGuid().ToString();
                dataReq.id = guid;
                dataReq.data = getXmlConfig();

                DataResponse dataresp = remoteProcess.execute(dataReq);
                // This is recorded only after execute returns, so a failed call leaves the XML
                // button showing the previous request.
                Util.xmlCommand = Util.UTF8ByteArrayToString(dataReq.data);
                carregaConfigsTela(Util.UTF8ByteArrayToString(dataresp.data));
                remoteProcess.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btGetConfig_Click(object sender, EventArgs e)
        {
            GetConfig();
        }

        /// <summary>
        /// Builds the GET_CONFIG payload with just the device id. With the default text "1", it
        /// yields &lt;params&gt;&lt;param name="device_id"&gt;1&lt;/param&gt;&lt;/params&gt; as
        /// UTF-8 bytes.
        /// </summary>
        private byte[] getXmlConfig()
        {
            XmlDocument doc = new XmlDocument ();
            doc.LoadXml("<params></params>");
            XmlElement prm = doc.CreateElement("param");
            prm.SetAttribute("name", "device_id");
            prm.InnerText = txtDeviceID.Text;
            doc["params"].AppendChild(prm);
            return Util.StringToUTF8ByteArray(doc.InnerXml);
        }

        private void btSetConfig_Click(object sender, EventArgs e)
        {
            try
            {
                remoteProcess = new RemoteProcessClient("BasicHttpBinding_IRemoteProcess", new EndpointAddress(endereco));
                dataReq = new DataRequest();
                dataReq.action = "SET_CONFIG";
                dataReq.resourceId = _moduleId;
                string guid = System.Guid.NewGuid().ToString();
                dataReq.id = guid;
                dataReq.data = getXmlSetConfig();

                DataResponse dataresp = remoteProcess.execute(dataReq);
                Util.xmlCommand = Util.UTF8ByteArrayToString(dataReq.data);

                remoteProcess.Close();
                // Shows the raw response text. No fields are reloaded after a set.
                MessageBox.Show(Util.UTF8ByteArrayToString(dataresp.data));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Fills the controls from the response text one field at a time. Numeric and boolean
        /// values go through Convert inside empty catches. A value that fails to parse, or an index
        /// outside a combo's items (stopbits 5 when there are 4 items), leaves that control
        /// unchanged while the remaining fields still load.
        /// </summary>
        public void carregaConfigsTela(string data)
        {
            txtBaudrate.Text = Util.extractValue(data, "baudrate");
            txtDatabits.Text = Util.extractValue(data, "databits");
            try
            {
                cbStopbits.SelectedIndex = Convert.ToInt32(Util.extractValue(data, "stopbits"));
            }
            catch { }
            try
            {
                cbParidade.SelectedIndex = Convert.ToInt32(Util.extractValue(data, "parity"));
            }
            catch { }
            try
            {
                cbHandshake.SelectedIndex = Convert.ToInt32(Util.extractValue(data, "handshake"));
            }
            catch { }
            txtIdleTime.Text = Util.extractValue(data, "idleTime");
            txtPorta.Text = Util.extractValue(data, "portName");
            // The port may come back under portName or porta. portName wins, and porta is used
            // only when portName is empty.
            if (string.IsNullOrEmpty(txtPorta.Text))
            {
                txtPorta.Text = Util.extractValue(data, "porta");
            }
            txtIp.Text = Util.extractValue(data, "ip");
            try
            {
                // Convert.ToBoolean accepts "True" or "False" in any letter case, which matches
                // what getXmlSetConfig writes with bool.ToString.
                cbDtr.Checked = Convert.ToBoolean(Util.extractValue(data, "dtrEnable"));
            }
            catch { }
            try
            {
                cbRts.Checked = Convert.ToBoolean(Util.extractValue(data, "rtsEnable"));
            }
            catch { }
        }

        /// <summary>
        /// Serializes all fields in a fixed order. Combo boxes are sent as their SelectedIndex, so
        /// parity Even goes out as "2" and an unselected combo goes out as "-1". The item order
        /// matches the numeric values of the System.IO.Ports StopBits, Parity and Handshake enums.
        /// The port text is written twice, as portName and porta, mirroring the two names
        /// carregaConfigsTela reads.
        /// </summary>
        public byte [] getXmlSetConfig()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<params></params>");
            XmlElement prm = doc.CreateElement("param");
            prm.SetAttribute("name", "device_id");
            prm.InnerText = txtDeviceID.Text;
            doc["params"].AppendChild(prm);
            prm = doc.CreateElement("param");
            prm.SetAttribute("name", "portName");
            prm.InnerText = txtPorta.Text;
            doc["params"].AppendChild(prm);
            prm = doc.CreateElement("param");
            prm.SetAttribute("name", "baudrate");
            prm.InnerText = txtBaudrate.Text;
            doc["params"].AppendChild(prm);
            prm = doc.CreateElement("param");
            prm.SetAttribute("name", "databits");
            prm.InnerText = txtDatabits.Text;
            doc["params"].AppendChild(prm);
            prm = doc.CreateElement("param");
            prm.SetAttribute("name", "stopbits");
            prm.InnerText = cbStopbits.SelectedIndex.ToString();
            doc["params"].AppendChild(prm);
            prm = doc.CreateElement("param");
            prm.SetAttribute("name", "parity");
            prm.InnerText = cbParidade.SelectedIndex.ToString();
            doc["params"].AppendChild(prm);
            prm = doc.CreateElement("param");
            prm.SetAttribute("name", "handshake");
            prm.InnerText = cbHandshake.SelectedIndex.ToString();
            doc["params"].AppendChild(prm);
            prm = doc.CreateElement("param");
            prm.SetAttribute("name", "rtsEnable");
            prm.InnerText = cbRts.Checked.ToString();
            doc["params"].AppendChild(prm);
            prm = doc.CreateElement("param");
            prm.SetAttribute("name", "dtrEnable");
            prm.InnerText = cbDtr.Checked.ToString();
            doc["params"].AppendChild(prm);
            prm = doc.CreateElement("param");
            prm.SetAttribute("name", "idleTime");
            prm.InnerText = txtIdleTime.Text;
            doc["params"].AppendChild(prm);
            prm = doc.CreateElement("param");
            prm.SetAttribute("name", "ip");
            prm.InnerText = txtIp.Text;
            doc["params"].AppendChild(prm);
            prm = doc.CreateElement("param");
            prm.SetAttribute("name", "porta");
            prm.InnerText = txtPorta.Text;
            doc["params"].AppendChild(prm);
            return Util.StringToUTF8ByteArray(doc.InnerXml);
        }

        private void btXml_Click(object sender, EventArgs e)
        {
            // Shows the last request XML that was sent, not the response. Before any successful
            // call, it shows whatever Util.xmlCommand already held.
            new Browser(Util.xmlCommand).ShowDialog();
        }

        private void SetConfig_Load(object sender, EventArgs e)
        {
            // This is a static setting: it turns off the cross-thread control access check for
            // every control in the application, not only this form.
            Control.CheckForIllegalCrossThreadCalls = false;
            GetConfig();
        }

        private void tableLayoutPanel1_Paint(object sender, PaintEventArgs e)
        {

        }

        private void label5_Click(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private Button btSetConfig;
        private Button btGetConfig;
        private Button btXml;
        private Label label8;
        private Label label7;
        private Label label34;
        private Label label38;
        public TextBox txtBaudrate;
        public TextBox txtDatabits;
        private Label label5;
        public TextBox txtPorta;
        private Label label6;
        public TextBox txtIdleTime;
        private Label label9;
        private Label label10;
        public TextBox txtDeviceID;
        private ComboBox cbStopbits;
        private ComboBox cbParidade;
        private ComboBox cbHandshake;
        private Label label1;
        private CheckBox cbDtr;
        private CheckBox cbRts;
        public TextBox txtIp;
        private Label label2;

        private void InitializeComponent()
        {
            this.btSetConfig = new Button();
            this.label5 = new Label();
            this.txtPorta = new TextBox();
            this.label8 = new Label();
            this.label7 = new Label();
            this.label34 = new Label();
            this.label38 = new Label();
            this.txtBaudrate = new TextBox();
            this.txtDatabits = new TextBox();
            this.btGetConfig = new Button();
            this.btXml = new Button();
            this.label6 = new Label();
            this.txtIdleTime = new TextBox();
            this.label9 = new Label();
            this.label10 = new Label();
            this.txtDeviceID = new TextBox();
            this.cbStopbits = new ComboBox();
            this.cbParidade = new ComboBox();
            this.cbHandshake = new ComboBox();
            this.label1 = new Label();
            this.cbDtr = new CheckBox();
            this.cbRts = new CheckBox();
            this.txtIp = new TextBox();
            this.label2 = new Label();
            this.SuspendLayout();
            // 
            // btSetConfig
            // 
            this.btSetConfig.Location = new Point(18, 292);
            this.btSetConfig.Name = "btSetConfig";
            this.btSetConfig.Size = new Size(82, 35);
            this.btSetConfig.TabIndex = 0;
            this.btSetConfig.Text = "Set Config";
            this.btSetConfig.UseVisualStyleBackColor = true;
            this.btSetConfig.Click += new EventHandler(this.btSetConfig_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(12, 31);
            this.label5.Name = "label5";
            this.label5.Size = new Size(32, 13);
            this.label5.TabIndex = 9;
            this.label5.Text = "Porta";
            this.label5.Click += new EventHandler(this.label5_Click);
            // 
            // txtPorta
            // 
            this.txtPorta.Location = new Point(100, 28);
            this.txtPorta.Name = "txtPorta";
            this.txtPorta.Size = new Size(100, 20);
            this.txtPorta.TabIndex = 0;
            this.txtPorta.Text = "COM1";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new Point(14, 143);
            this.label8.Name = "label8";
            this.label8.Size = new Size(46, 13);
            this.label8.TabIndex = 11;
            this.label8.Text = "Databits";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(15, 192);
            this.label7.Name = "label7";
            this.label7.Size = new Size(49, 13);
            this.label7.TabIndex = 10;
            this.label7.Text = "Paridade";
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Location = new Point(14, 117);
            this.label34.Name = "label34";
            this.label34.Size = new Size(50, 13);
            this.label34.TabIndex = 9;
            this.label34.Text = "Baudrate";
            // 
            // label38
            // 
            this.label38.AutoSize = true;
            this.label38.Location = new Point(15, 169);
            this.label38.Name = "label38";
            this.label38.Size = new Size(45, 13);
            this.label38.TabIndex = 8;
            this.label38.Text = "Stopbits";
            // 
            // txtBaudrate
            // 
            this.txtBaudrate.Location = new Point(100, 114);
            this.txtBaudrate.Name = "txtBaudrate";
            this.txtBaudrate.Size = new Size(100, 20);
            this.txtBaudrate.TabIndex = 6;
            // 
            // txtDatabits
            // 
            this.txtDatabits.Location = new Point(100, 140);
            this.txtDatabits.Name = "txtDatabits";
            this.txtDatabits.Size = new Size(100, 20);
            this.txtDatabits.TabIndex = 7;
            // 
            // btGetConfig
            // 
            this.btGetConfig.Location = new Point(113, 292);
            this.btGetConfig.Name = "btGetConfig";
            this.btGetConfig.Size = new Size(88, 35);
            this.btGetConfig.TabIndex = 3;
            this.btGetConfig.Text = "GetConfig";
            this.btGetConfig.UseVisualStyleBackColor = true;
            this.btGetConfig.Click += new EventHandler(this.btGetConfig_Click);
            // 
            // btXml
            // 
            this.btXml.Location = new Point(207, 292);
            this.btXml.Name = "btXml";
            this.btXml.Size = new Size(60, 35);
            this.btXml.TabIndex = 22;
            this.btXml.Text = "XML";
            this.btXml.UseVisualStyleBackColor = true;
            this.btXml.Click += new EventHandler(this.btXml_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(12, 74);
            this.label6.Name = "label6";
            this.label6.Size = new Size(47, 13);
            this.label6.TabIndex = 11;
            this.label6.Text = "IdleTime";
            // 
            // txtIdleTime
            // 
            this.txtIdleTime.Location = new Point(98, 71);
            this.txtIdleTime.Name = "txtIdleTime";
            this.txtIdleTime.Size = new Size(100, 20);
            this.txtIdleTime.TabIndex = 5;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new Point(12, 89);
            this.label9.Name = "label9";
            this.label9.Size = new Size(66, 13);
            this.label9.TabIndex = 12;
            this.label9.Text = "Serial Config";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new Point(12, 5);
            this.label10.Name = "label10";
            this.label10.Size = new Size(52, 13);
            this.label10.TabIndex = 0;
            this.label10.Text = "DevideID";
            // 
            // txtDeviceID
            // 
            this.txtDeviceID.Location = new Point(100, 2);
            this.txtDeviceID.Name = "txtDeviceID";
            this.txtDeviceID.Size = new Size(100, 20);
            this.txtDeviceID.TabIndex = 13;
            this.txtDeviceID.Text = "1";
            // 
            // cbStopbits
            // 
            this.cbStopbits.FormattingEnabled = true;
            this.cbStopbits.Items.AddRange(new object[] {
            "None",
            "One",
            "Two",
            "OnePointFive"});
            this.cbStopbits.Location = new Point(100, 166);
            this.cbStopbits.Name = "cbStopbits";
            this.cbStopbits.Size = new Size(100, 21);
            this.cbStopbits.TabIndex = 14;
            // 
            // cbParidade
            // 
            this.cbParidade.FormattingEnabled = true;
            this.cbParidade.Items.AddRange(new object[] {
            "None ",
            "Odd",
            "Even",
            "Mark ",
            "Space"});
            this.cbParidade.Location = new Point(100, 192);
            this.cbParidade.Name = "cbParidade";
            this.cbParidade.Size = new Size(98, 21);
            this.cbParidade.TabIndex = 15;
            // 
            // cbHandshake
            // 
            this.cbHandshake.FormattingEnabled = true;
            this.cbHandshake.Items.AddRange(new object[] {
            "None",
            "XOnXOff",
            "RequestToSend",
            "RequestToSendXOnXOff"});
            this.cbHandshake.Location = new Point(98, 219);
            this.cbHandshake.Name = "cbHandshake";
            this.cbHandshake.Size = new Size(98, 21);
            this.cbHandshake.TabIndex = 17;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(13, 219);
            this.label1.Name = "label1";
            this.label1.Size = new Size(62, 13);
            this.label1.TabIndex = 16;
            this.label1.Text = "Handshake";
            // 
            // cbDtr
            // 
            this.cbDtr.AutoSize = true;
            this.cbDtr.Location = new Point(20, 246);
            this.cbDtr.Name = "cbDtr";
            this.cbDtr.Size = new Size(49, 17);
            this.cbDtr.TabIndex = 18;
            this.cbDtr.Text = "DTR";
            this.cbDtr.UseVisualStyleBackColor = true;
            // 
            // cbRts
            // 
            this.cbRts.AutoSize = true;
            this.cbRts.Location = new Point(113, 246);
            this.cbRts.Name = "cbRts";
            this.cbRts.Size = new Size(48, 17);
            this.cbRts.TabIndex = 19;
            this.cbRts.Text = "RTS";
            this.cbRts.UseVisualStyleBackColor = true;
            // 
            // txtIp
            // 
            this.txtIp.Location = new Point(96, 45);
            this.txtIp.Name = "txtIp";
            this.txtIp.Size = new Size(100, 20);
            this.txtIp.TabIndex = 20;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(15, 48);
            this.label2.Name = "label2";
            this.label2.Size = new Size(16, 13);
            this.label2.TabIndex = 21;
            this.label2.Text = "Ip";
            // 
            // SetConfigPainelIndoo
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(279, 361);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtIp);
            this.Controls.Add(this.cbRts);
            this.Controls.Add(this.cbDtr);
            this.Controls.Add(this.cbHandshake);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbParidade);
            this.Controls.Add(this.cbStopbits);
            this.Controls.Add(this.txtDeviceID);
            this.Controls.Add(this.btGetConfig);
            this.Controls.Add(this.btXml);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.btSetConfig);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label38);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtPorta);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtDatabits);
            this.Controls.Add(this.label34);
            this.Controls.Add(this.txtBaudrate);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.txtIdleTime);
            this.Name = "SetConfigPainelIndoo";
            this.Text = "Configurações";
            this.Load += new EventHandler(this.SetConfig_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
