namespace Quest.Toad.SqlServer.Doe.BackupDatabase
{
  partial class SelectFilesAndFileGroupsEditForm
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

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

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectFilesAndFileGroupsEditForm));
        this.treeListFileGroups = new Quest.Toad.SqlServer.Doe.Base.BaseTreeList();
        this.treeListColumnFilesAndFilegroups = new DevExpress.XtraTreeList.Columns.TreeListColumn();
        this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
        this.btnSelectAll = new DevExpress.XtraEditors.SimpleButton();
        this.btnClearAll = new DevExpress.XtraEditors.SimpleButton();
        this.btnOk = new DevExpress.XtraEditors.SimpleButton();
        this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
        ((System.ComponentModel.ISupportInitialize)(this.treeListFileGroups)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
        this.SuspendLayout();
        // 
        // toolTip
        // 
        this.globalImageListManager.SetGlobalImages(this.toolTip, null);
        // 
        // treeListFileGroups
        // 
        resources.ApplyResources(this.treeListFileGroups, "treeListFileGroups");
        this.treeListFileGroups.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumnFilesAndFilegroups});
        this.globalImageListManager.SetGlobalImages(this.treeListFileGroups, null);
        this.helpTopicProvider.SetHelpFile(this.treeListFileGroups, "");
        this.helpTopicProvider.SetHelpTopic(this.treeListFileGroups, "");
        this.treeListFileGroups.Name = "treeListFileGroups";
        this.treeListFileGroups.OptionsBehavior.AutoNodeHeight = false;
        this.treeListFileGroups.OptionsSelection.EnableAppearanceFocusedCell = false;
        this.treeListFileGroups.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTextEdit1});
        this.treeListFileGroups.TreeLineStyle = DevExpress.XtraTreeList.LineStyle.Percent50;
        this.treeListFileGroups.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeListFileGroups_MouseDown);
        this.treeListFileGroups.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeListFileGroups_KeyDown);
        this.treeListFileGroups.GetStateImage += new DevExpress.XtraTreeList.GetStateImageEventHandler(this.treeListFileGroups_GetStateImage);
        // 
        // treeListColumnFilesAndFilegroups
        // 
        resources.ApplyResources(this.treeListColumnFilesAndFilegroups, "treeListColumnFilesAndFilegroups");
        this.treeListColumnFilesAndFilegroups.ColumnEdit = this.repositoryItemTextEdit1;
        this.treeListColumnFilesAndFilegroups.FieldName = "treeListColumnName";
        this.treeListColumnFilesAndFilegroups.Name = "treeListColumnFilesAndFilegroups";
        this.treeListColumnFilesAndFilegroups.OptionsColumn.AllowEdit = false;
        // 
        // repositoryItemTextEdit1
        // 
        resources.ApplyResources(this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
        this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
        this.repositoryItemTextEdit1.ReadOnly = true;
        // 
        // btnSelectAll
        // 
        resources.ApplyResources(this.btnSelectAll, "btnSelectAll");
        this.globalImageListManager.SetGlobalImages(this.btnSelectAll, null);
        this.helpTopicProvider.SetHelpFile(this.btnSelectAll, "");
        this.helpTopicProvider.SetHelpTopic(this.btnSelectAll, "");
        this.btnSelectAll.Name = "btnSelectAll";
        this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
        // 
        // btnClearAll
        // 
        resources.ApplyResources(this.btnClearAll, "btnClearAll");
        this.globalImageListManager.SetGlobalImages(this.btnClearAll, null);
        this.helpTopicProvider.SetHelpFile(this.btnClearAll, "");
        this.helpTopicProvider.SetHelpTopic(this.btnClearAll, "");
        this.btnClearAll.Name = "btnClearAll";
        this.btnClearAll.Click += new System.EventHandler(this.btnClearAll_Click);
        // 
        // btnOk
        // 
        resources.ApplyResources(this.btnOk, "btnOk");
        this.btnOk.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.globalImageListManager.SetGlobalImages(this.btnOk, null);
        this.helpTopicProvider.SetHelpFile(this.btnOk, "");
        this.helpTopicProvider.SetHelpTopic(this.btnOk, "");
        this.btnOk.Name = "btnOk";
        this.btnOk.Click += new System.EventHandler(this.btnOK_Click);
        // 
        // btnCancel
        // 
        resources.ApplyResources(this.btnCancel, "btnCancel");
        this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.globalImageListManager.SetGlobalImages(this.btnCancel, null);
        this.helpTopicProvider.SetHelpFile(this.btnCancel, "");
        this.helpTopicProvider.SetHelpTopic(this.btnCancel, "");
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        // 
        // SelectFilesAndFileGroupsEditForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.btnCancel);
        this.Controls.Add(this.btnOk);
        this.Controls.Add(this.btnClearAll);
        this.Controls.Add(this.btnSelectAll);
        this.Controls.Add(this.treeListFileGroups);
        this.helpTopicProvider.SetHelpFile(this, "");
        this.helpTopicProvider.SetHelpTopic(this, "");
        this.Name = "SelectFilesAndFileGroupsEditForm";
        ((System.ComponentModel.ISupportInitialize)(this.treeListFileGroups)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
        this.ResumeLayout(false);

    }

    #endregion

    private Base.BaseTreeList treeListFileGroups;
    private DevExpress.XtraEditors.SimpleButton btnSelectAll;
    private DevExpress.XtraEditors.SimpleButton btnClearAll;
    private DevExpress.XtraEditors.SimpleButton btnOk;
    private DevExpress.XtraEditors.SimpleButton btnCancel;
    private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumnFilesAndFilegroups;
    private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
  }
}
