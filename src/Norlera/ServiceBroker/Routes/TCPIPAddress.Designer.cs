namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Routes
{
    partial class TCPIPAddress
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.CheckEdit ceIPAddress;
        private DevExpress.XtraEditors.TextEdit teIPAddress;
        private DevExpress.XtraEditors.CheckEdit ceDNSName;
        private DevExpress.XtraEditors.TextEdit teDNSName;
        private DevExpress.XtraEditors.LabelControl lblPort;
        private DevExpress.XtraEditors.SpinEdit sePort;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ceIPAddress = new DevExpress.XtraEditors.CheckEdit();
            this.teIPAddress = new DevExpress.XtraEditors.TextEdit();
            this.ceDNSName = new DevExpress.XtraEditors.CheckEdit();
            this.teDNSName = new DevExpress.XtraEditors.TextEdit();
            this.lblPort = new DevExpress.XtraEditors.LabelControl();
            this.sePort = new DevExpress.XtraEditors.SpinEdit();
            ((System.ComponentModel.ISupportInitialize)(this.ceIPAddress.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.teIPAddress.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceDNSName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.teDNSName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sePort.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // ceIPAddress
            // 
            this.helpTopicProvider.SetHelpFile(this.ceIPAddress, "");
            this.helpTopicProvider.SetHelpTopic(this.ceIPAddress, "");
            this.ceIPAddress.Location = new System.Drawing.Point(8, 8);
            this.ceIPAddress.Name = "ceIPAddress";
            this.ceIPAddress.Properties.Caption = "IP address:";
            this.ceIPAddress.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.ceIPAddress.Properties.RadioGroupIndex = 1;
            this.ceIPAddress.Size = new System.Drawing.Size(232, 19);
            this.ceIPAddress.TabIndex = 0;
            this.ceIPAddress.TabStop = false;
            this.ceIPAddress.CheckedChanged += new System.EventHandler(this.HostKindCheckedChanged);
            // 
            // teIPAddress
            // 
            this.teIPAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.helpTopicProvider.SetHelpFile(this.teIPAddress, "");
            this.helpTopicProvider.SetHelpTopic(this.teIPAddress, "");
            this.teIPAddress.Location = new System.Drawing.Point(28, 33);
            this.teIPAddress.Name = "teIPAddress";
            this.teIPAddress.Size = new System.Drawing.Size(212, 20);
            this.teIPAddress.TabIndex = 1;
            // 
            // ceDNSName
            // 
            this.ceDNSName.EditValue = true;
            this.helpTopicProvider.SetHelpFile(this.ceDNSName, "");
            this.helpTopicProvider.SetHelpTopic(this.ceDNSName, "");
            this.ceDNSName.Location = new System.Drawing.Point(8, 64);
            this.ceDNSName.Name = "ceDNSName";
            this.ceDNSName.Properties.Caption = "DNS name:";
            this.ceDNSName.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.ceDNSName.Properties.RadioGroupIndex = 1;
            this.ceDNSName.Size = new System.Drawing.Size(232, 19);
            this.ceDNSName.TabIndex = 2;
            this.ceDNSName.CheckedChanged += new System.EventHandler(this.HostKindCheckedChanged);
            // 
            // teDNSName
            // 
            this.teDNSName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.helpTopicProvider.SetHelpFile(this.teDNSName, "");
            this.helpTopicProvider.SetHelpTopic(this.teDNSName, "");
            this.teDNSName.Location = new System.Drawing.Point(28, 89);
            this.teDNSName.Name = "teDNSName";
            this.teDNSName.Size = new System.Drawing.Size(212, 20);
            this.teDNSName.TabIndex = 3;
            // 
            // lblPort
            // 
            this.helpTopicProvider.SetHelpFile(this.lblPort, "");
            this.helpTopicProvider.SetHelpTopic(this.lblPort, "");
            this.lblPort.Location = new System.Drawing.Point(10, 128);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(24, 13);
            this.lblPort.TabIndex = 4;
            this.lblPort.Text = "Port:";
            // 
            // sePort
            // 
            this.sePort.EditValue = new decimal(new int[] {
            4022,
            0,
            0,
            0});
            this.helpTopicProvider.SetHelpFile(this.sePort, "");
            this.helpTopicProvider.SetHelpTopic(this.sePort, "");
            this.sePort.Location = new System.Drawing.Point(60, 125);
            this.sePort.Name = "sePort";
            this.sePort.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.sePort.Properties.IsFloatValue = false;
            this.sePort.Properties.Mask.EditMask = "N00";
            this.sePort.Properties.MaxLength = 5;
            this.sePort.Properties.MaxValue = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.sePort.Size = new System.Drawing.Size(100, 20);
            this.sePort.TabIndex = 5;
            // 
            // TCPIPAddress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.sePort);
            this.Controls.Add(this.lblPort);
            this.Controls.Add(this.teDNSName);
            this.Controls.Add(this.ceDNSName);
            this.Controls.Add(this.teIPAddress);
            this.Controls.Add(this.ceIPAddress);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.MinimumSize = new System.Drawing.Size(256, 185);
            this.Name = "TCPIPAddress";
            this.Size = new System.Drawing.Size(256, 185);
            ((System.ComponentModel.ISupportInitialize)(this.ceIPAddress.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.teIPAddress.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceDNSName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.teDNSName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sePort.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
