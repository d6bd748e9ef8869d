namespace Quest.Toad.SqlServer.Doe.Views
{
    partial class ViewAliasEditControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewAliasEditControl));
            this.gridAlias = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.SuspendLayout();
            // 
            // gridAlias
            // 
            this.gridAlias.AllowCardView = true;
            this.gridAlias.AllowDeleteRow = true;
            this.gridAlias.AllowFilter = Quest.Toad.Grid.SettingOverride.ForceOn;
            this.gridAlias.AllowFooter = Quest.Toad.Grid.SettingOverride.Allow;
            this.gridAlias.AllowGridView = true;
            this.gridAlias.AllowGroup = Quest.Toad.Grid.SettingOverride.Allow;
            this.gridAlias.AllowInsertRow = true;
            this.gridAlias.AllowOpenAsChart = false;
            this.gridAlias.AllowOpenInPivotGrid = false;
            this.gridAlias.AllowOpenInReportDesigner = false;
            this.gridAlias.AllowOpenInTableBrowser = false;
            this.gridAlias.AllowPreview = false;
            this.gridAlias.AllowSaveToXSD = true;
            this.gridAlias.AllowSort = Quest.Toad.Grid.SettingOverride.ForceOn;
            this.gridAlias.AutoBestFit = Quest.Toad.Grid.SettingOverride.ForceOn;
            this.gridAlias.AutoPopulateColumns = true;
            this.gridAlias.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.gridAlias.ColumnAutoWidth = true;
            this.gridAlias.ColumnHints = false;
            this.gridAlias.CommitButtonBatchPanel = Quest.Toad.Grid.SettingOverride.Allow;
            this.gridAlias.Connection = null;
            this.gridAlias.DataSource = null;
            this.gridAlias.DisposeOldSource = false;
            resources.ApplyResources(this.gridAlias, "gridAlias");
            this.gridAlias.Editable = true;
            this.gridAlias.ForceReadAll = false;
            this.gridAlias.ForceSingleClickEditing = false;
            this.helpTopicProvider.SetHelpFile(this.gridAlias, "");
            this.helpTopicProvider.SetHelpTopic(this.gridAlias, "");
            this.gridAlias.Name = "gridAlias";
            this.gridAlias.ShowBatchPanel = Quest.Toad.Grid.SettingOverride.Allow;
            this.gridAlias.ShowContextMenu = false;
            this.gridAlias.ShowLineNumbers = false;
            this.gridAlias.ShowNavigatorPanel = Quest.Toad.Grid.SettingOverride.Allow;
            this.gridAlias.ShowNavigatorPanelEditButtons = true;
            this.gridAlias.ShowPreview = false;
            this.toolTip.SetSuperTip(this.gridAlias, null);
            this.gridAlias.UseEmbeddedNavigator = false;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gridAlias);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "ViewAliasEditControl";
            this.toolTip.SetSuperTip(this, null);
            this.ResumeLayout(false);

		}

        #endregion

        private Base.BaseGridControl gridAlias;


    }
}
