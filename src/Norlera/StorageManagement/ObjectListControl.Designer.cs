namespace Quest.Toad.SqlServer.Norlera.StorageManagement
{
    partial class ObjectListControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.PanelControl panelDatabase;
        private DevExpress.XtraEditors.LabelControl labelDatabase;
        private DevExpress.XtraEditors.ComboBoxEdit comboDatabases;
        private Quest.Toad.TreeList.ToadTreeList treeListObjects;
        private DevExpress.XtraTreeList.Columns.TreeListColumn gcName;
        private DevExpress.XtraTreeList.Columns.TreeListColumn gcType;
        private DevExpress.XtraTreeList.Columns.TreeListColumn gcGroup;
        private DevExpress.XtraTreeList.Columns.TreeListColumn gcRecords;
        private DevExpress.XtraTreeList.Columns.TreeListColumn gcPages;
        private DevExpress.XtraTreeList.Columns.TreeListColumn gcSize;
        private DevExpress.XtraTreeList.Columns.TreeListColumn gcPageSpaceUsed;
        private DevExpress.XtraTreeList.Columns.TreeListColumn gcRecordSize;
        private DevExpress.XtraTreeList.Columns.TreeListColumn gcCompressedPages;
        private DevExpress.XtraEditors.LabelControl labelWait;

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
            this.panelDatabase = new DevExpress.XtraEditors.PanelControl();
            this.labelDatabase = new DevExpress.XtraEditors.LabelControl();
            this.comboDatabases = new DevExpress.XtraEditors.ComboBoxEdit();
            this.treeListObjects = new Quest.Toad.TreeList.ToadTreeList();
            this.gcName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.gcType = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.gcGroup = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.gcRecords = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.gcPages = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.gcSize = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.gcPageSpaceUsed = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.gcRecordSize = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.gcCompressedPages = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.labelWait = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.panelDatabase)).BeginInit();
            this.panelDatabase.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboDatabases.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.treeListObjects)).BeginInit();
            this.SuspendLayout();
            // 
            // panelDatabase
            // 
            this.panelDatabase.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelDatabase.Controls.Add(this.comboDatabases);
            this.panelDatabase.Controls.Add(this.labelDatabase);
            this.panelDatabase.Dock = System.Windows.Forms.DockStyle.Top;
            this.helpTopicProvider.SetHelpFile(this.panelDatabase, "");
            this.helpTopicProvider.SetHelpTopic(this.panelDatabase, "");
            this.panelDatabase.Location = new System.Drawing.Point(0, 59);
            this.panelDatabase.Name = "panelDatabase";
            this.panelDatabase.Size = new System.Drawing.Size(840, 28);
            this.panelDatabase.TabIndex = 0;
            // 
            // labelDatabase
            // 
            this.helpTopicProvider.SetHelpFile(this.labelDatabase, "");
            this.helpTopicProvider.SetHelpTopic(this.labelDatabase, "");
            this.labelDatabase.Location = new System.Drawing.Point(6, 7);
            this.labelDatabase.Name = "labelDatabase";
            this.labelDatabase.Size = new System.Drawing.Size(50, 13);
            this.labelDatabase.TabIndex = 0;
            this.labelDatabase.Text = "Database:";
            // 
            // comboDatabases
            // 
            this.helpTopicProvider.SetHelpFile(this.comboDatabases, "");
            this.helpTopicProvider.SetHelpTopic(this.comboDatabases, "");
            this.comboDatabases.Location = new System.Drawing.Point(62, 4);
            this.comboDatabases.Name = "comboDatabases";
            this.comboDatabases.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboDatabases.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.comboDatabases.Size = new System.Drawing.Size(230, 20);
            this.comboDatabases.TabIndex = 1;
            this.comboDatabases.EditValueChanged += new System.EventHandler(this.ComboDatabasesEditValueChanged);
            // 
            // treeListObjects
            // 
            this.treeListObjects.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.gcName,
            this.gcType,
            this.gcGroup,
            this.gcRecords,
            this.gcPages,
            this.gcSize,
            this.gcPageSpaceUsed,
            this.gcRecordSize,
            this.gcCompressedPages});
            this.treeListObjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpTopicProvider.SetHelpFile(this.treeListObjects, "");
            this.helpTopicProvider.SetHelpTopic(this.treeListObjects, "");
            this.treeListObjects.Location = new System.Drawing.Point(0, 87);
            this.treeListObjects.Name = "treeListObjects";
            this.treeListObjects.OptionsBehavior.Editable = false;
            this.treeListObjects.OptionsView.AutoWidth = false;
            this.treeListObjects.Size = new System.Drawing.Size(840, 450);
            this.treeListObjects.TabIndex = 2;
            // 
            // gcName
            // 
            this.gcName.Caption = "Name";
            this.gcName.FieldName = "Name";
            this.gcName.Name = "gcName";
            this.gcName.OptionsColumn.AllowEdit = false;
            this.gcName.VisibleIndex = 0;
            this.gcName.Width = 220;
            // 
            // gcType
            // 
            this.gcType.Caption = "Type";
            this.gcType.FieldName = "Type";
            this.gcType.Name = "gcType";
            this.gcType.OptionsColumn.AllowEdit = false;
            this.gcType.VisibleIndex = 1;
            this.gcType.Width = 100;
            // 
            // gcGroup
            // 
            this.gcGroup.Caption = "Filegroup";
            this.gcGroup.FieldName = "Filegroup";
            this.gcGroup.Name = "gcGroup";
            this.gcGroup.OptionsColumn.AllowEdit = false;
            this.gcGroup.VisibleIndex = 2;
            this.gcGroup.Width = 120;
            // 
            // gcRecords
            // 
            this.gcRecords.Caption = "Records";
            this.gcRecords.FieldName = "Records";
            this.gcRecords.Name = "gcRecords";
            this.gcRecords.OptionsColumn.AllowEdit = false;
            this.gcRecords.VisibleIndex = 3;
            this.gcRecords.Width = 80;
            // 
            // gcPages
            // 
            this.gcPages.Caption = "Pages";
            this.gcPages.FieldName = "Pages";
            this.gcPages.Name = "gcPages";
            this.gcPages.OptionsColumn.AllowEdit = false;
            this.gcPages.VisibleIndex = 4;
            this.gcPages.Width = 70;
            // 
            // gcSize
            // 
            this.gcSize.Caption = "Size";
            this.gcSize.FieldName = "Size";
            this.gcSize.Name = "gcSize";
            this.gcSize.OptionsColumn.AllowEdit = false;
            this.gcSize.VisibleIndex = 5;
            this.gcSize.Width = 80;
            // 
            // gcPageSpaceUsed
            // 
            this.gcPageSpaceUsed.Caption = "Avg. page space used, %";
            this.gcPageSpaceUsed.FieldName = "PageSpaceUsed";
            this.gcPageSpaceUsed.Name = "gcPageSpaceUsed";
            this.gcPageSpaceUsed.OptionsColumn.AllowEdit = false;
            this.gcPageSpaceUsed.VisibleIndex = 6;
            this.gcPageSpaceUsed.Width = 120;
            // 
            // gcRecordSize
            // 
            this.gcRecordSize.Caption = "Avg. record size";
            this.gcRecordSize.FieldName = "RecordSize";
            this.gcRecordSize.Name = "gcRecordSize";
            this.gcRecordSize.OptionsColumn.AllowEdit = false;
            this.gcRecordSize.VisibleIndex = 7;
            this.gcRecordSize.Width = 100;
            // 
            // gcCompressedPages
            // 
            this.gcCompressedPages.Caption = "Compressed pages";
            this.gcCompressedPages.FieldName = "CompressedPages";
            this.gcCompressedPages.Name = "gcCompressedPages";
            this.gcCompressedPages.OptionsColumn.AllowEdit = false;
            this.gcCompressedPages.VisibleIndex = 8;
            this.gcCompressedPages.Width = 100;
            // 
            // labelWait
            // 
            this.labelWait.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelWait.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.labelWait.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.helpTopicProvider.SetHelpFile(this.labelWait, "");
            this.helpTopicProvider.SetHelpTopic(this.labelWait, "");
            this.labelWait.Location = new System.Drawing.Point(338, 250);
            this.labelWait.Name = "labelWait";
            this.labelWait.Size = new System.Drawing.Size(164, 13);
            this.labelWait.TabIndex = 3;
            this.labelWait.Visible = false;
            // 
            // ObjectListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeListObjects);
            this.Controls.Add(this.panelDatabase);
            this.Controls.Add(this.labelWait);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "ObjectListControl";
            this.Size = new System.Drawing.Size(840, 537);
            this.Controls.SetChildIndex(this.labelWait, 0);
            this.Controls.SetChildIndex(this.panelDatabase, 0);
            this.Controls.SetChildIndex(this.treeListObjects, 0);
            ((System.ComponentModel.ISupportInitialize)(this.panelDatabase)).EndInit();
            this.panelDatabase.ResumeLayout(false);
            this.panelDatabase.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboDatabases.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.treeListObjects)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
