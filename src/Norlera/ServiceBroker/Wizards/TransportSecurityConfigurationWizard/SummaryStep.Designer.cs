namespace Quest.Toad.SqlServer.Norlera.ServiceBroker.Wizards.TransportSecurityConfigurationWizard
{
	partial class SummaryStep
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private DevExpress.XtraEditors.LabelControl lblOutcome;
		private DevExpress.XtraEditors.MemoEdit meScripts;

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
			this.lblOutcome = new DevExpress.XtraEditors.LabelControl();
			this.meScripts = new DevExpress.XtraEditors.MemoEdit();
			((System.ComponentModel.ISupportInitialize)(this.meScripts.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// lblOutcome
			// 
			this.lblOutcome.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.lblOutcome.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.lblOutcome.Location = new System.Drawing.Point(16, 16);
			this.lblOutcome.Name = "lblOutcome";
			this.lblOutcome.Size = new System.Drawing.Size(503, 39);
			this.lblOutcome.TabIndex = 0;
			// 
			// meScripts
			// 
			this.meScripts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.meScripts.Location = new System.Drawing.Point(16, 61);
			this.meScripts.Name = "meScripts";
			this.meScripts.Properties.ReadOnly = true;
			this.meScripts.Properties.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.meScripts.Properties.WordWrap = false;
			this.meScripts.Size = new System.Drawing.Size(503, 271);
			this.meScripts.TabIndex = 1;
			// 
			// SummaryStep
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lblOutcome);
			this.Controls.Add(this.meScripts);
			this.Name = "SummaryStep";
			this.Size = new System.Drawing.Size(535, 348);
			((System.ComponentModel.ISupportInitialize)(this.meScripts.Properties)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
