using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Norlera.StorageManagement
{
	partial class MainStorageManagementControl
	{
		private DevExpress.XtraTab.XtraTabControl tabControl;
		private DevExpress.XtraTab.XtraTabPage storageManagement;
		private DevExpress.XtraTab.XtraTabPage objectList;
	    private AllDatabaseListControl storageManagementControl;
		private ObjectListControl storageManagementObjectListControl;
	    private DevExpress.XtraTab.XtraTabPage drivesSpace;
	    private Quest.Toad.Db.IConnection _connection;
	    private DiskListControl storageManagementDiskListControl1;
	    private IPageControl currentControl;
        private Quest.Toad.SqlServer.Trl.Databases.DatabaseListTrl _dbListTrl;
		#region Component Designer generated code
		private void InitializeComponent()
		{
            this.tabControl = new DevExpress.XtraTab.XtraTabControl();
            this.storageManagement = new DevExpress.XtraTab.XtraTabPage();
            this.storageManagementControl = new Quest.Toad.SqlServer.Norlera.StorageManagement.AllDatabaseListControl();
            this.objectList = new DevExpress.XtraTab.XtraTabPage();
            this.storageManagementObjectListControl = new Quest.Toad.SqlServer.Norlera.StorageManagement.ObjectListControl();
            this.drivesSpace = new DevExpress.XtraTab.XtraTabPage();
            this.storageManagementDiskListControl1 = new Quest.Toad.SqlServer.Norlera.StorageManagement.DiskListControl();
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).BeginInit();
            this.tabControl.SuspendLayout();
            this.storageManagement.SuspendLayout();
            this.objectList.SuspendLayout();
            this.drivesSpace.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.globalImageListManager.SetGlobalImages(this.tabControl, null);
            this.helpTopicProvider.SetHelpFile(this.tabControl, "");
            this.helpTopicProvider.SetHelpTopic(this.tabControl, "");
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedTabPage = this.drivesSpace;
            this.tabControl.Size = new System.Drawing.Size(846, 565);
            this.tabControl.TabIndex = 0;
            this.tabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.drivesSpace,
            this.storageManagement,
            this.objectList});
            this.tabControl.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.tabControl_SelectedPageChanged);
            // 
            // storageManagement
            // 
            this.storageManagement.Controls.Add(this.storageManagementControl);
            this.helpTopicProvider.SetHelpFile(this.storageManagement, "");
            this.helpTopicProvider.SetHelpTopic(this.storageManagement, "");
            this.storageManagement.Name = "storageManagement";
            this.storageManagement.Size = new System.Drawing.Size(840, 537);
            this.storageManagement.Text = "Databases";
            // 
            // storageManagementControl
            // 
            this.storageManagementControl.Connection = null;
            this.storageManagementControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.storageManagementControl, "");
            this.helpTopicProvider.SetHelpTopic(this.storageManagementControl, "");
            this.storageManagementControl.Location = new System.Drawing.Point(0, 0);
            this.storageManagementControl.Name = "storageManagementControl";
            this.storageManagementControl.Size = new System.Drawing.Size(840, 537);
            this.storageManagementControl.StorageManagementContainer = null;
            this.storageManagementControl.TabIndex = 0;
            // 
            // objectList
            // 
            this.objectList.Controls.Add(this.storageManagementObjectListControl);
            this.helpTopicProvider.SetHelpFile(this.objectList, "");
            this.helpTopicProvider.SetHelpTopic(this.objectList, "");
            this.objectList.Name = "objectList";
            this.objectList.Size = new System.Drawing.Size(840, 537);
            this.objectList.Text = "Objects";
            // 
            // storageManagementObjectListControl
            // 
            this.storageManagementObjectListControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.storageManagementObjectListControl, "");
            this.helpTopicProvider.SetHelpTopic(this.storageManagementObjectListControl, "");
            this.storageManagementObjectListControl.Location = new System.Drawing.Point(0, 0);
            this.storageManagementObjectListControl.Name = "storageManagementObjectListControl";
            this.storageManagementObjectListControl.Size = new System.Drawing.Size(840, 537);
            this.storageManagementObjectListControl.TabIndex = 0;
            // 
            // drivesSpace
            // 
            this.drivesSpace.Controls.Add(this.storageManagementDiskListControl1);
            this.helpTopicProvider.SetHelpFile(this.drivesSpace, "");
            this.helpTopicProvider.SetHelpTopic(this.drivesSpace, "");
            this.drivesSpace.Name = "drivesSpace";
            this.drivesSpace.Size = new System.Drawing.Size(840, 537);
            this.drivesSpace.Text = "Drives";
            // 
            // storageManagementDiskListControl1
            // 
            this.storageManagementDiskListControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.storageManagementDiskListControl1, "");
            this.helpTopicProvider.SetHelpTopic(this.storageManagementDiskListControl1, "");
            this.storageManagementDiskListControl1.Location = new System.Drawing.Point(0, 0);
            this.storageManagementDiskListControl1.Name = "storageManagementDiskListControl1";
            this.storageManagementDiskListControl1.Size = new System.Drawing.Size(840, 537);
            this.storageManagementDiskListControl1.StorageManagementContainer = null;
            this.storageManagementDiskListControl1.TabIndex = 0;
            // 
            // MainStorageManagementControl
            // 
            this.Controls.Add(this.tabControl);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "StorageManagementContainerControl";
            this.Size = new System.Drawing.Size(846, 565);
            ((System.ComponentModel.ISupportInitialize)(this.tabControl)).EndInit();
            this.tabControl.ResumeLayout(false);
            this.storageManagement.ResumeLayout(false);
            this.objectList.ResumeLayout(false);
            this.drivesSpace.ResumeLayout(false);
            this.ResumeLayout(false);

		}

        #endregion

    }
}
