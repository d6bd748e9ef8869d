namespace Quest.Toad.SqlServer.Doe.Rules
{
    partial class RuleBoundUddtControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private DevExpress.XtraEditors.LabelControl label;
        private Quest.Toad.SqlServer.Doe.Base.BaseGridControl grid;
        
        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (_gridViewTemplate != null)
                {
                    _gridViewTemplate.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RuleBoundUddtControl));
            this.label = new DevExpress.XtraEditors.LabelControl();
            this.grid = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.SuspendLayout();
            // 
            // helpTopicProvider
            // 
            this.helpTopicProvider.SetHelpFile(this.label, "");
            this.helpTopicProvider.SetHelpTopic(this.label, "");
            resources.ApplyResources(this.label, "label");
            this.label.Name = "label";
            // 
            // grid
            // 
            this.grid.AllowCardView = true;
            this.grid.AllowCompare = false;
            this.grid.AllowDeleteRow = true;
            this.grid.AllowFilter = Quest.Toad.Grid.SettingOverride.Disable;
            this.grid.AllowFooter = Quest.Toad.Grid.SettingOverride.Disable;
            this.grid.AllowGridView = true;
            this.grid.AllowGroup = Quest.Toad.Grid.SettingOverride.Disable;
            this.grid.AllowInsertRow = true;
            this.grid.AllowOpenAsChart = false;
            this.grid.AllowOpenInPivotGrid = false;
            this.grid.AllowOpenInReportDesigner = false;
            this.grid.AllowOpenInTableBrowser = false;
            this.grid.AllowPreview = false;
            this.grid.AllowSaveToXSD = true;
            this.grid.AllowSort = Quest.Toad.Grid.SettingOverride.Disable;
            resources.ApplyResources(this.grid, "grid");
            this.grid.AutoBestFit = Quest.Toad.Grid.SettingOverride.Disable;
            this.grid.AutoPopulateColumns = true;
            this.grid.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.grid.ColumnAutoWidth = true;
            this.grid.ColumnHints = false;
            this.grid.CommitButtonBatchPanel = Quest.Toad.Grid.SettingOverride.Enable;
            this.grid.Connection = null;
            this.grid.DataSource = null;
            this.grid.DisposeOldSource = false;
            this.grid.Editable = false;
            this.grid.ForceReadAll = false;
            this.grid.ForceSingleClickEditing = false;
            this.helpTopicProvider.SetHelpFile(this.grid, "");
            this.helpTopicProvider.SetHelpTopic(this.grid, "");
            this.grid.Name = "grid";
            this.grid.ShowBatchPanel = Quest.Toad.Grid.SettingOverride.Enable;
            this.grid.ShowContextMenu = false;
            this.grid.ShowLineNumbers = false;
            this.grid.ShowNavigatorPanel = Quest.Toad.Grid.SettingOverride.Enable;
            this.grid.ShowNavigatorPanelEditButtons = true;
            this.grid.ShowNotNullIndicator = false;
            this.grid.ShowPreview = false;
            this.grid.ShowRowState = false;
            this.toolTip.SetSuperTip(this.grid, null);
            this.grid.UseEmbeddedNavigator = true;
            // 
            // RuleBoundUddtControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grid);
            this.Controls.Add(this.label);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "RuleBoundUddtControl";
            this.toolTip.SetSuperTip(this, null);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
