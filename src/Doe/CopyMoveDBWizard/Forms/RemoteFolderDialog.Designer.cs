namespace Quest.Toad.SqlServer.Doe.CopyMoveDBWizard.Forms
{
	partial class RemoteFolderDialog
	{
		private System.ComponentModel.IContainer components;

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( RemoteFolderDialog ) );
			this.m_pnlTop = new System.Windows.Forms.Panel();
			this.m_boxDisk = new System.Windows.Forms.ComboBox();
			this.m_lblDisk = new System.Windows.Forms.Label();
			this.m_pnlBottom = new System.Windows.Forms.Panel();
			this.m_btnOk = new System.Windows.Forms.Button();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.m_boxFolder = new System.Windows.Forms.TextBox();
			this.m_lblFolder = new System.Windows.Forms.Label();
			this.m_treeFolders = new System.Windows.Forms.TreeView();
			this.m_images = new System.Windows.Forms.ImageList( this.components );
			this.m_pnlTop.SuspendLayout();
			this.m_pnlBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_pnlTop
			// 
			this.m_pnlTop.Controls.Add( this.m_boxDisk );
			this.m_pnlTop.Controls.Add( this.m_lblDisk );
			resources.ApplyResources( this.m_pnlTop, "m_pnlTop" );
			this.m_pnlTop.Name = "m_pnlTop";
			// 
			// m_boxDisk
			// 
			resources.ApplyResources( this.m_boxDisk, "m_boxDisk" );
			this.m_boxDisk.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_boxDisk.FormattingEnabled = true;
			this.m_boxDisk.Name = "m_boxDisk";
			this.m_boxDisk.Sorted = true;
			this.m_boxDisk.SelectedIndexChanged += new System.EventHandler( this.m_boxDisk_SelectedIndexChanged );
			// 
			// m_lblDisk
			// 
			resources.ApplyResources( this.m_lblDisk, "m_lblDisk" );
			this.m_lblDisk.Name = "m_lblDisk";
			// 
			// m_pnlBottom
			// 
			this.m_pnlBottom.Controls.Add( this.m_btnOk );
			this.m_pnlBottom.Controls.Add( this.m_btnCancel );
			this.m_pnlBottom.Controls.Add( this.m_boxFolder );
			this.m_pnlBottom.Controls.Add( this.m_lblFolder );
			resources.ApplyResources( this.m_pnlBottom, "m_pnlBottom" );
			this.m_pnlBottom.Name = "m_pnlBottom";
			// 
			// m_btnOk
			// 
			resources.ApplyResources( this.m_btnOk, "m_btnOk" );
			this.m_btnOk.Name = "m_btnOk";
			this.m_btnOk.UseVisualStyleBackColor = true;
			this.m_btnOk.Click += new System.EventHandler( this.m_btnOk_Click );
			// 
			// m_btnCancel
			// 
			resources.ApplyResources( this.m_btnCancel, "m_btnCancel" );
			this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnCancel.Name = "m_btnCancel";
			this.m_btnCancel.UseVisualStyleBackColor = true;
			// 
			// m_boxFolder
			// 
			resources.ApplyResources( this.m_boxFolder, "m_boxFolder" );
			this.m_boxFolder.Name = "m_boxFolder";
			this.m_boxFolder.ReadOnly = true;
			// 
			// m_lblFolder
			// 
			resources.ApplyResources( this.m_lblFolder, "m_lblFolder" );
			this.m_lblFolder.Name = "m_lblFolder";
			// 
			// m_treeFolders
			// 
			resources.ApplyResources( this.m_treeFolders, "m_treeFolders" );
			this.m_treeFolders.HideSelection = false;
			this.m_treeFolders.ImageList = this.m_images;
			this.m_treeFolders.Name = "m_treeFolders";
			this.m_treeFolders.AfterSelect += new System.Windows.Forms.TreeViewEventHandler( this.m_treeFolders_AfterSelect );
			this.m_treeFolders.AfterExpand += new System.Windows.Forms.TreeViewEventHandler( this.m_treeFolders_AfterExpand );
			// 
			// m_images
			// 
			this.m_images.ImageStream = ( (System.Windows.Forms.ImageListStreamer)( resources.GetObject( "m_images.ImageStream" ) ) );
			this.m_images.TransparentColor = System.Drawing.Color.Teal;
			this.m_images.Images.SetKeyName( 0, "disk.bmp" );
			this.m_images.Images.SetKeyName( 1, "folder.bmp" );
			// 
			// RemoteFolderDialog
			// 
			this.AcceptButton = this.m_btnOk;
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.m_btnCancel;
			this.Controls.Add( this.m_treeFolders );
			this.Controls.Add( this.m_pnlBottom );
			this.Controls.Add( this.m_pnlTop );
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RemoteFolderDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.m_pnlTop.ResumeLayout( false );
			this.m_pnlBottom.ResumeLayout( false );
			this.m_pnlBottom.PerformLayout();
			this.ResumeLayout( false );
		}

		private System.Windows.Forms.Panel m_pnlTop;
		private System.Windows.Forms.Label m_lblDisk;
		private System.Windows.Forms.ComboBox m_boxDisk;
		private System.Windows.Forms.Panel m_pnlBottom;
		private System.Windows.Forms.TextBox m_boxFolder;
		private System.Windows.Forms.Label m_lblFolder;
		private System.Windows.Forms.Button m_btnOk;
		private System.Windows.Forms.Button m_btnCancel;
		private System.Windows.Forms.TreeView m_treeFolders;
		private System.Windows.Forms.ImageList m_images;
	}
}
