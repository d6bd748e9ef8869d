namespace Quest.Toad.SqlServer.Debugger.Checker.Controls
{
    partial class MultiProcessStatusControl
    {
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultiProcessStatusControl));
            this.treeList = new Quest.Toad.TreeList.ToadTreeList();
            this.colName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colIconPictureEdit = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            ((System.ComponentModel.ISupportInitialize)(this.treeList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.colIconPictureEdit)).BeginInit();
            this.SuspendLayout();
            // 
            // treeList
            // 
            this.treeList.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.colName});
            resources.ApplyResources(this.treeList, "treeList");
            this.helpTopicProvider.SetHelpFile(this.treeList, "");
            this.helpTopicProvider.SetHelpTopic(this.treeList, "");
            this.treeList.Name = "treeList";
            this.treeList.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.treeList.OptionsView.ShowColumns = false;
            this.treeList.OptionsView.ShowFocusedFrame = false;
            this.treeList.OptionsView.ShowHorzLines = false;
            this.treeList.OptionsView.ShowIndicator = false;
            this.treeList.OptionsView.ShowRoot = false;
            this.treeList.OptionsView.ShowVertLines = false;
            this.treeList.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.colIconPictureEdit});
            this.treeList.DoubleClick += new System.EventHandler(this.treeList_DoubleClick);
            // 
            // colName
            // 
            this.colName.FieldName = "Text";
            this.colName.Name = "colName";
            this.colName.OptionsColumn.AllowEdit = false;
            this.colName.OptionsColumn.AllowMove = false;
            this.colName.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.colName.OptionsColumn.AllowSize = false;
            this.colName.OptionsColumn.ReadOnly = true;
            this.colName.OptionsColumn.ShowInCustomizationForm = false;
            resources.ApplyResources(this.colName, "colName");
            // 
            // colIconPictureEdit
            // 
            this.colIconPictureEdit.Name = "colIconPictureEdit";
            // 
            // MultiProcessStatusControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeList);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "MultiProcessStatusControl";
            this.toolTip.SetSuperTip(this, null);
            ((System.ComponentModel.ISupportInitialize)(this.treeList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.colIconPictureEdit)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        public Quest.Toad.TreeList.ToadTreeList treeList;
        private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit colIconPictureEdit;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colName;
    }
}
