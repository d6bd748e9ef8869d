namespace Quest.Toad.SqlServer.Doe.Common.OpenDialogs
{
    partial class AdvBrowseDialog
    {
    	/// <summary>
    	/// Required designer variable.
    	/// </summary>
    	private System.ComponentModel.IContainer components;
    	private System.Windows.Forms.PictureBox m_picImage;
    	private System.Windows.Forms.Label m_lblCaption;
    	private System.Windows.Forms.Label m_lblLine;
    	private Quest.Toad.SqlServer.Doe.Common.OpenDialogs.AdvBrowseControl m_ctrlBrowse;
    	private DevExpress.XtraEditors.SimpleButton m_btnRefresh;
    	private DevExpress.XtraEditors.SimpleButton m_btnCancel;
    	private DevExpress.XtraEditors.SimpleButton m_btnOK;
    	private System.Windows.Forms.PictureBox m_picAnimated;

    	/// <summary>
    	/// Clean up any resources being used.
    	/// </summary>
    	protected override void Dispose(bool disposing)
    	{
    		if (disposing && (components != null)) {
    			components.Dispose();
    		}
    		base.Dispose(disposing);
    	}

    	#region Windows Form Designer generated code

        /// <summary>
    	/// Required method for Designer support - do not modify
    	/// the contents of this method with the code editor.
    	/// </summary>
    	private void InitializeComponent()
    	{
    		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvBrowseDialog));
    		this.m_picImage = new System.Windows.Forms.PictureBox();
    		this.m_lblCaption = new System.Windows.Forms.Label();
    		this.m_lblLine = new System.Windows.Forms.Label();
    		this.m_ctrlBrowse = new Quest.Toad.SqlServer.Doe.Common.OpenDialogs.AdvBrowseControl();
    		this.m_btnRefresh = new DevExpress.XtraEditors.SimpleButton();
    		this.m_btnCancel = new DevExpress.XtraEditors.SimpleButton();
    		this.m_btnOK = new DevExpress.XtraEditors.SimpleButton();
    		this.m_picAnimated = new System.Windows.Forms.PictureBox();
    		((System.ComponentModel.ISupportInitialize)(this.m_picImage)).BeginInit();
    		((System.ComponentModel.ISupportInitialize)(this.m_picAnimated)).BeginInit();
    		this.SuspendLayout();
    		// 
    		// toolTip
    		// 
    		this.globalImageListManager.SetGlobalImages(this.toolTip, null);
    		// 
    		// m_picImage
    		// 
    		this.helpTopicProvider.SetHelpFile(this.m_picImage, "");
    		this.helpTopicProvider.SetHelpTopic(this.m_picImage, "");
    		resources.ApplyResources(this.m_picImage, "m_picImage");
    		this.m_picImage.Name = "m_picImage";
    		this.m_picImage.TabStop = false;
    		// 
    		// m_lblCaption
    		// 
    		resources.ApplyResources(this.m_lblCaption, "m_lblCaption");
    		this.globalImageListManager.SetGlobalImages(this.m_lblCaption, null);
    		this.helpTopicProvider.SetHelpFile(this.m_lblCaption, "");
    		this.helpTopicProvider.SetHelpTopic(this.m_lblCaption, "");
    		this.m_lblCaption.Name = "m_lblCaption";
    		// 
    		// m_lblLine
    		// 
    		resources.ApplyResources(this.m_lblLine, "m_lblLine");
    		this.m_lblLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
    		this.globalImageListManager.SetGlobalImages(this.m_lblLine, null);
    		this.helpTopicProvider.SetHelpFile(this.m_lblLine, "");
    		this.helpTopicProvider.SetHelpTopic(this.m_lblLine, "");
    		this.m_lblLine.Name = "m_lblLine";
    		// 
    		// m_ctrlBrowse
    		// 
    		resources.ApplyResources(this.m_ctrlBrowse, "m_ctrlBrowse");
    		this.helpTopicProvider.SetHelpFile(this.m_ctrlBrowse, "");
    		this.helpTopicProvider.SetHelpTopic(this.m_ctrlBrowse, "");
    		this.m_ctrlBrowse.Name = "m_ctrlBrowse";
    		this.m_ctrlBrowse.RaiseControlStateUpdated += new System.EventHandler(this.m_ctrlBrowse_RaiseControlStateUpdated);
    		// 
    		// m_btnRefresh
    		// 
    		resources.ApplyResources(this.m_btnRefresh, "m_btnRefresh");
    		this.globalImageListManager.SetGlobalImages(this.m_btnRefresh, null);
    		this.helpTopicProvider.SetHelpFile(this.m_btnRefresh, "");
    		this.helpTopicProvider.SetHelpTopic(this.m_btnRefresh, "");
    		this.m_btnRefresh.Name = "m_btnRefresh";
    		this.m_btnRefresh.Click += new System.EventHandler(this.m_btnRefresh_Click);
    		// 
    		// m_btnCancel
    		// 
    		resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
    		this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    		this.globalImageListManager.SetGlobalImages(this.m_btnCancel, null);
    		this.helpTopicProvider.SetHelpFile(this.m_btnCancel, "");
    		this.helpTopicProvider.SetHelpTopic(this.m_btnCancel, "");
    		this.m_btnCancel.Name = "m_btnCancel";
    		// 
    		// m_btnOK
    		// 
    		resources.ApplyResources(this.m_btnOK, "m_btnOK");
    		this.m_btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
    		this.globalImageListManager.SetGlobalImages(this.m_btnOK, null);
    		this.helpTopicProvider.SetHelpFile(this.m_btnOK, "");
    		this.helpTopicProvider.SetHelpTopic(this.m_btnOK, "");
    		this.m_btnOK.Name = "m_btnOK";
    		// 
    		// m_picAnimated
    		// 
    		this.helpTopicProvider.SetHelpFile(this.m_picAnimated, "");
    		this.helpTopicProvider.SetHelpTopic(this.m_picAnimated, "");
    		resources.ApplyResources(this.m_picAnimated, "m_picAnimated");
    		this.m_picAnimated.Name = "m_picAnimated";
    		this.m_picAnimated.TabStop = false;
    		// 
    		// AdvBrowseDialog
    		// 
    		this.AcceptButton = this.m_btnOK;
    		resources.ApplyResources(this, "$this");
    		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    		this.CancelButton = this.m_btnCancel;
    		this.Controls.Add(this.m_picAnimated);
    		this.Controls.Add(this.m_btnRefresh);
    		this.Controls.Add(this.m_btnCancel);
    		this.Controls.Add(this.m_btnOK);
    		this.Controls.Add(this.m_ctrlBrowse);
    		this.Controls.Add(this.m_lblLine);
    		this.Controls.Add(this.m_lblCaption);
    		this.Controls.Add(this.m_picImage);
    		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
    		this.helpTopicProvider.SetHelpFile(this, "");
    		this.helpTopicProvider.SetHelpTopic(this, "");
    		this.Name = "AdvBrowseDialog";
    		((System.ComponentModel.ISupportInitialize)(this.m_picImage)).EndInit();
    		((System.ComponentModel.ISupportInitialize)(this.m_picAnimated)).EndInit();
    		this.ResumeLayout(false);
    	}
    	#endregion
    }
}
