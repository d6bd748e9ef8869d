namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.TransportSecurityConfigurationWizard
{
	partial class SelectEndpointsStep
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private DevExpress.XtraEditors.LabelControl lblDescription;
		private DevExpress.XtraEditors.LabelControl lblInitiator;
		private DevExpress.XtraEditors.LabelControl lblTarget;
		private DevExpress.XtraEditors.LabelControl lblEndpoint;
		private DevExpress.XtraEditors.ComboBoxEdit cbInitiatorEndpoint;
		private DevExpress.XtraEditors.ComboBoxEdit cbTargetEndpoint;
		private DevExpress.XtraEditors.LabelControl lblUser;
		private DevExpress.XtraEditors.TextEdit teInitiatorUser;
		private DevExpress.XtraEditors.TextEdit teTargetUser;
		private DevExpress.XtraEditors.LabelControl lblAuthentication;
		private DevExpress.XtraEditors.ImageComboBoxEdit cbAuthentication;
		private DevExpress.XtraEditors.LabelControl lblCertificate;
		private DevExpress.XtraEditors.TextEdit teInitiatorCertificate;
		private DevExpress.XtraEditors.TextEdit teTargetCertificate;
		private DevExpress.XtraEditors.CheckEdit ceNewInitCertificate;
		private DevExpress.XtraEditors.CheckEdit ceNewTargetCertificate;
		private DevExpress.XtraEditors.LabelControl lblMasterPassword;
		private DevExpress.XtraEditors.TextEdit teInitiatorMasterPassword;
		private DevExpress.XtraEditors.TextEdit teTargetMasterPassword;
		private DevExpress.XtraEditors.CheckEdit ceExecute;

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
			this.lblDescription = new DevExpress.XtraEditors.LabelControl();
			this.lblInitiator = new DevExpress.XtraEditors.LabelControl();
			this.lblTarget = new DevExpress.XtraEditors.LabelControl();
			this.lblEndpoint = new DevExpress.XtraEditors.LabelControl();
			this.cbInitiatorEndpoint = new DevExpress.XtraEditors.ComboBoxEdit();
			this.cbTargetEndpoint = new DevExpress.XtraEditors.ComboBoxEdit();
			this.lblUser = new DevExpress.XtraEditors.LabelControl();
			this.teInitiatorUser = new DevExpress.XtraEditors.TextEdit();
			this.teTargetUser = new DevExpress.XtraEditors.TextEdit();
			this.lblAuthentication = new DevExpress.XtraEditors.LabelControl();
			this.cbAuthentication = new DevExpress.XtraEditors.ImageComboBoxEdit();
			this.lblCertificate = new DevExpress.XtraEditors.LabelControl();
			this.teInitiatorCertificate = new DevExpress.XtraEditors.TextEdit();
			this.teTargetCertificate = new DevExpress.XtraEditors.TextEdit();
			this.ceNewInitCertificate = new DevExpress.XtraEditors.CheckEdit();
			this.ceNewTargetCertificate = new DevExpress.XtraEditors.CheckEdit();
			this.lblMasterPassword = new DevExpress.XtraEditors.LabelControl();
			this.teInitiatorMasterPassword = new DevExpress.XtraEditors.TextEdit();
			this.teTargetMasterPassword = new DevExpress.XtraEditors.TextEdit();
			this.ceExecute = new DevExpress.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.cbInitiatorEndpoint.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbTargetEndpoint.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.teInitiatorUser.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.teTargetUser.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbAuthentication.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.teInitiatorCertificate.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.teTargetCertificate.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ceNewInitCertificate.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ceNewTargetCertificate.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.teInitiatorMasterPassword.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.teTargetMasterPassword.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ceExecute.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// lblDescription
			// 
			this.lblDescription.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.lblDescription.Location = new System.Drawing.Point(16, 16);
			this.lblDescription.Size = new System.Drawing.Size(509, 26);
			this.lblDescription.Text = "Choose the endpoint of each server and the authentication. An empty user stands for the login of the server's connection.";
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.TabIndex = 0;
			// 
			// lblInitiator
			// 
			this.lblInitiator.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.lblInitiator.Location = new System.Drawing.Point(150, 56);
			this.lblInitiator.Size = new System.Drawing.Size(180, 13);
			this.lblInitiator.Text = "Initiator";
			this.lblInitiator.Name = "lblInitiator";
			this.lblInitiator.TabIndex = 1;
			// 
			// lblTarget
			// 
			this.lblTarget.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.lblTarget.Location = new System.Drawing.Point(345, 56);
			this.lblTarget.Size = new System.Drawing.Size(180, 13);
			this.lblTarget.Text = "Target";
			this.lblTarget.Name = "lblTarget";
			this.lblTarget.TabIndex = 2;
			// 
			// lblEndpoint
			// 
			this.lblEndpoint.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.lblEndpoint.Location = new System.Drawing.Point(16, 83);
			this.lblEndpoint.Size = new System.Drawing.Size(128, 13);
			this.lblEndpoint.Text = "Endpoint:";
			this.lblEndpoint.Name = "lblEndpoint";
			this.lblEndpoint.TabIndex = 3;
			// 
			// cbInitiatorEndpoint
			// 
			this.cbInitiatorEndpoint.Location = new System.Drawing.Point(150, 80);
			this.cbInitiatorEndpoint.Size = new System.Drawing.Size(180, 20);
			this.cbInitiatorEndpoint.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbInitiatorEndpoint.Name = "cbInitiatorEndpoint";
			this.cbInitiatorEndpoint.TabIndex = 4;
			this.cbInitiatorEndpoint.EditValueChanged += new System.EventHandler(this.ChoiceEditValueChanged);
			// 
			// cbTargetEndpoint
			// 
			this.cbTargetEndpoint.Location = new System.Drawing.Point(345, 80);
			this.cbTargetEndpoint.Size = new System.Drawing.Size(180, 20);
			this.cbTargetEndpoint.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbTargetEndpoint.Name = "cbTargetEndpoint";
			this.cbTargetEndpoint.TabIndex = 5;
			this.cbTargetEndpoint.EditValueChanged += new System.EventHandler(this.ChoiceEditValueChanged);
			// 
			// lblUser
			// 
			this.lblUser.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.lblUser.Location = new System.Drawing.Point(16, 111);
			this.lblUser.Size = new System.Drawing.Size(128, 13);
			this.lblUser.Text = "User:";
			this.lblUser.Name = "lblUser";
			this.lblUser.TabIndex = 6;
			// 
			// teInitiatorUser
			// 
			this.teInitiatorUser.Location = new System.Drawing.Point(150, 108);
			this.teInitiatorUser.Size = new System.Drawing.Size(180, 20);
			this.teInitiatorUser.Name = "teInitiatorUser";
			this.teInitiatorUser.TabIndex = 7;
			this.teInitiatorUser.EditValueChanged += new System.EventHandler(this.ChoiceEditValueChanged);
			// 
			// teTargetUser
			// 
			this.teTargetUser.Location = new System.Drawing.Point(345, 108);
			this.teTargetUser.Size = new System.Drawing.Size(180, 20);
			this.teTargetUser.Name = "teTargetUser";
			this.teTargetUser.TabIndex = 8;
			this.teTargetUser.EditValueChanged += new System.EventHandler(this.ChoiceEditValueChanged);
			// 
			// lblAuthentication
			// 
			this.lblAuthentication.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.lblAuthentication.Location = new System.Drawing.Point(16, 139);
			this.lblAuthentication.Size = new System.Drawing.Size(128, 13);
			this.lblAuthentication.Text = "Authentication:";
			this.lblAuthentication.Name = "lblAuthentication";
			this.lblAuthentication.TabIndex = 9;
			// 
			// cbAuthentication
			// 
			this.cbAuthentication.Location = new System.Drawing.Point(150, 136);
			this.cbAuthentication.Size = new System.Drawing.Size(180, 20);
			this.cbAuthentication.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbAuthentication.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbAuthentication.Name = "cbAuthentication";
			this.cbAuthentication.TabIndex = 10;
			this.cbAuthentication.EditValueChanged += new System.EventHandler(this.ChoiceEditValueChanged);
			// 
			// lblCertificate
			// 
			this.lblCertificate.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.lblCertificate.Location = new System.Drawing.Point(16, 167);
			this.lblCertificate.Size = new System.Drawing.Size(128, 13);
			this.lblCertificate.Text = "Certificate:";
			this.lblCertificate.Name = "lblCertificate";
			this.lblCertificate.TabIndex = 11;
			// 
			// teInitiatorCertificate
			// 
			this.teInitiatorCertificate.Location = new System.Drawing.Point(150, 164);
			this.teInitiatorCertificate.Size = new System.Drawing.Size(180, 20);
			this.teInitiatorCertificate.Name = "teInitiatorCertificate";
			this.teInitiatorCertificate.TabIndex = 12;
			this.teInitiatorCertificate.EditValueChanged += new System.EventHandler(this.ChoiceEditValueChanged);
			// 
			// teTargetCertificate
			// 
			this.teTargetCertificate.Location = new System.Drawing.Point(345, 164);
			this.teTargetCertificate.Size = new System.Drawing.Size(180, 20);
			this.teTargetCertificate.Name = "teTargetCertificate";
			this.teTargetCertificate.TabIndex = 13;
			this.teTargetCertificate.EditValueChanged += new System.EventHandler(this.ChoiceEditValueChanged);
			// 
			// ceNewInitCertificate
			// 
			this.ceNewInitCertificate.Location = new System.Drawing.Point(150, 190);
			this.ceNewInitCertificate.Properties.Caption = "Create a new certificate";
			this.ceNewInitCertificate.Size = new System.Drawing.Size(180, 19);
			this.ceNewInitCertificate.Name = "ceNewInitCertificate";
			this.ceNewInitCertificate.TabIndex = 14;
			// 
			// ceNewTargetCertificate
			// 
			this.ceNewTargetCertificate.Location = new System.Drawing.Point(345, 190);
			this.ceNewTargetCertificate.Properties.Caption = "Create a new certificate";
			this.ceNewTargetCertificate.Size = new System.Drawing.Size(180, 19);
			this.ceNewTargetCertificate.Name = "ceNewTargetCertificate";
			this.ceNewTargetCertificate.TabIndex = 15;
			// 
			// lblMasterPassword
			// 
			this.lblMasterPassword.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.lblMasterPassword.Location = new System.Drawing.Point(16, 221);
			this.lblMasterPassword.Size = new System.Drawing.Size(128, 13);
			this.lblMasterPassword.Text = "Master key password:";
			this.lblMasterPassword.Name = "lblMasterPassword";
			this.lblMasterPassword.TabIndex = 16;
			// 
			// teInitiatorMasterPassword
			// 
			this.teInitiatorMasterPassword.Location = new System.Drawing.Point(150, 218);
			this.teInitiatorMasterPassword.Size = new System.Drawing.Size(180, 20);
			this.teInitiatorMasterPassword.Properties.PasswordChar = '*';
			this.teInitiatorMasterPassword.Name = "teInitiatorMasterPassword";
			this.teInitiatorMasterPassword.TabIndex = 17;
			this.teInitiatorMasterPassword.EditValueChanged += new System.EventHandler(this.ChoiceEditValueChanged);
			// 
			// teTargetMasterPassword
			// 
			this.teTargetMasterPassword.Location = new System.Drawing.Point(345, 218);
			this.teTargetMasterPassword.Size = new System.Drawing.Size(180, 20);
			this.teTargetMasterPassword.Properties.PasswordChar = '*';
			this.teTargetMasterPassword.Name = "teTargetMasterPassword";
			this.teTargetMasterPassword.TabIndex = 18;
			this.teTargetMasterPassword.EditValueChanged += new System.EventHandler(this.ChoiceEditValueChanged);
			// 
			// ceExecute
			// 
			this.ceExecute.Location = new System.Drawing.Point(16, 260);
			this.ceExecute.Properties.Caption = "Run the scripts on both servers (else they are only shown)";
			this.ceExecute.Size = new System.Drawing.Size(360, 19);
			this.ceExecute.EditValue = true;
			this.ceExecute.Name = "ceExecute";
			this.ceExecute.TabIndex = 19;
			// 
			// SelectEndpointsStep
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.lblInitiator);
			this.Controls.Add(this.lblTarget);
			this.Controls.Add(this.lblEndpoint);
			this.Controls.Add(this.cbInitiatorEndpoint);
			this.Controls.Add(this.cbTargetEndpoint);
			this.Controls.Add(this.lblUser);
			this.Controls.Add(this.teInitiatorUser);
			this.Controls.Add(this.teTargetUser);
			this.Controls.Add(this.lblAuthentication);
			this.Controls.Add(this.cbAuthentication);
			this.Controls.Add(this.lblCertificate);
			this.Controls.Add(this.teInitiatorCertificate);
			this.Controls.Add(this.teTargetCertificate);
			this.Controls.Add(this.ceNewInitCertificate);
			this.Controls.Add(this.ceNewTargetCertificate);
			this.Controls.Add(this.lblMasterPassword);
			this.Controls.Add(this.teInitiatorMasterPassword);
			this.Controls.Add(this.teTargetMasterPassword);
			this.Controls.Add(this.ceExecute);
			this.Name = "SelectEndpointsStep";
			this.Size = new System.Drawing.Size(535, 348);
			((System.ComponentModel.ISupportInitialize)(this.cbInitiatorEndpoint.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbTargetEndpoint.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.teInitiatorUser.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.teTargetUser.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbAuthentication.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.teInitiatorCertificate.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.teTargetCertificate.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ceNewInitCertificate.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ceNewTargetCertificate.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.teInitiatorMasterPassword.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.teTargetMasterPassword.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ceExecute.Properties)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
