namespace VelvoDor
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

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
            this.labelAirline = new System.Windows.Forms.Label();
            this.comboAirline = new System.Windows.Forms.ComboBox();
            this.labelDate = new System.Windows.Forms.Label();
            this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
            this.labelPNR = new System.Windows.Forms.Label();
            this.textPNR = new System.Windows.Forms.TextBox();
            this.labelUser = new System.Windows.Forms.Label();
            this.textUser = new System.Windows.Forms.TextBox();
            this.labelPassword = new System.Windows.Forms.Label();
            this.textPassword = new System.Windows.Forms.TextBox();
            this.labelAgentId = new System.Windows.Forms.Label();
            this.textAgentId = new System.Windows.Forms.TextBox();
            this.btnStart = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.btnMigrate = new System.Windows.Forms.Button();
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.listView1 = new System.Windows.Forms.ListView();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // labelAirline
            this.labelAirline.Location = new System.Drawing.Point(12, 12);
            this.labelAirline.Size = new System.Drawing.Size(120, 20);
            // comboAirline
            this.comboAirline.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboAirline.Items.AddRange(new object[] { "PGS", "SNX", "OHY", "GTS", "IATI", "DUS", "THY", "THYKB", "CRN", "ATR" });
            this.comboAirline.Location = new System.Drawing.Point(140, 10);
            this.comboAirline.Size = new System.Drawing.Size(150, 21);
            this.comboAirline.SelectedIndexChanged += new System.EventHandler(this.comboAirline_SelectedIndexChanged);
            // labelDate
            this.labelDate.Location = new System.Drawing.Point(12, 40);
            this.labelDate.Size = new System.Drawing.Size(120, 20);
            // dateTimePicker1
            this.dateTimePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePicker1.Location = new System.Drawing.Point(140, 38);
            this.dateTimePicker1.Size = new System.Drawing.Size(150, 20);
            // labelPNR
            this.labelPNR.Location = new System.Drawing.Point(12, 68);
            this.labelPNR.Size = new System.Drawing.Size(120, 20);
            // textPNR
            this.textPNR.Location = new System.Drawing.Point(140, 66);
            this.textPNR.Size = new System.Drawing.Size(150, 20);
            // labelUser
            this.labelUser.Location = new System.Drawing.Point(310, 12);
            this.labelUser.Size = new System.Drawing.Size(120, 20);
            // textUser
            this.textUser.Location = new System.Drawing.Point(440, 10);
            this.textUser.Size = new System.Drawing.Size(150, 20);
            // labelPassword
            this.labelPassword.Location = new System.Drawing.Point(310, 40);
            this.labelPassword.Size = new System.Drawing.Size(120, 20);
            // textPassword
            this.textPassword.Location = new System.Drawing.Point(440, 38);
            this.textPassword.Size = new System.Drawing.Size(150, 20);
            this.textPassword.UseSystemPasswordChar = true;
            // labelAgentId
            this.labelAgentId.Location = new System.Drawing.Point(310, 68);
            this.labelAgentId.Size = new System.Drawing.Size(120, 20);
            // textAgentId
            this.textAgentId.Location = new System.Drawing.Point(440, 66);
            this.textAgentId.Size = new System.Drawing.Size(150, 20);
            // btnStart
            this.btnStart.Location = new System.Drawing.Point(610, 8);
            this.btnStart.Size = new System.Drawing.Size(110, 25);
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // btnStop
            this.btnStop.Enabled = false;
            this.btnStop.Location = new System.Drawing.Point(610, 36);
            this.btnStop.Size = new System.Drawing.Size(110, 25);
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // btnMigrate
            this.btnMigrate.Location = new System.Drawing.Point(610, 64);
            this.btnMigrate.Size = new System.Drawing.Size(110, 25);
            this.btnMigrate.Click += new System.EventHandler(this.btnMigrate_Click);
            // webBrowser1
            this.webBrowser1.Location = new System.Drawing.Point(12, 96);
            this.webBrowser1.Size = new System.Drawing.Size(960, 250);
            this.webBrowser1.ScriptErrorsSuppressed = true;
            this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            // listView1
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.Location = new System.Drawing.Point(12, 352);
            this.listView1.Size = new System.Drawing.Size(960, 250);
            this.listView1.View = System.Windows.Forms.View.Details;
            // statusStrip1
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.toolStripStatusLabel1 });
            this.statusStrip1.Location = new System.Drawing.Point(0, 610);
            this.statusStrip1.Size = new System.Drawing.Size(984, 22);
            // Form1
            this.ClientSize = new System.Drawing.Size(984, 632);
            this.Controls.Add(this.labelAirline);
            this.Controls.Add(this.comboAirline);
            this.Controls.Add(this.labelDate);
            this.Controls.Add(this.dateTimePicker1);
            this.Controls.Add(this.labelPNR);
            this.Controls.Add(this.textPNR);
            this.Controls.Add(this.labelUser);
            this.Controls.Add(this.textUser);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.textPassword);
            this.Controls.Add(this.labelAgentId);
            this.Controls.Add(this.textAgentId);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.btnMigrate);
            this.Controls.Add(this.webBrowser1);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.statusStrip1);
            this.Name = "Form1";
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelAirline;
        internal System.Windows.Forms.ComboBox comboAirline;
        private System.Windows.Forms.Label labelDate;
        internal System.Windows.Forms.DateTimePicker dateTimePicker1;
        private System.Windows.Forms.Label labelPNR;
        public System.Windows.Forms.TextBox textPNR;
        internal System.Windows.Forms.Label labelUser;
        internal System.Windows.Forms.TextBox textUser;
        internal System.Windows.Forms.Label labelPassword;
        internal System.Windows.Forms.TextBox textPassword;
        internal System.Windows.Forms.Label labelAgentId;
        internal System.Windows.Forms.TextBox textAgentId;
        internal System.Windows.Forms.Button btnStart;
        internal System.Windows.Forms.Button btnStop;
        internal System.Windows.Forms.Button btnMigrate;
        internal System.Windows.Forms.WebBrowser webBrowser1;
        internal System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        public System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
    }
}
