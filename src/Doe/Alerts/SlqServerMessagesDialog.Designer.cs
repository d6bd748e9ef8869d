using DevExpress.XtraEditors;
using Quest.Toad.Controls;
using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.Alerts
{
    partial class SlqServerMessagesDialog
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
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (this._patternView != null)
                {
                    this._patternView.Dispose();
                }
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SlqServerMessagesDialog));
            this.pnlSearchCriterion = new DevExpress.XtraEditors.PanelControl();
            this.propGridSearch = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this.btnFind = new SimpleButton();
            this.groupCtrlMessages = new DevExpress.XtraEditors.GroupControl();
            this.btnAddLang = new DevExpress.XtraEditors.SimpleButton();
            this.btnDelete = new DevExpress.XtraEditors.SimpleButton();
            this.btnEdit = new DevExpress.XtraEditors.SimpleButton();
            this.btnNewMsg = new DevExpress.XtraEditors.SimpleButton();
            this.lblMsgQuantity = new Quest.Toad.Controls.ToadLabel();
            this.gridMessages = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this.pnlMsgGrid = new DevExpress.XtraEditors.PanelControl();
            this.pnlConfButtons = new ButtonPanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.pnlSearchCriterion)).BeginInit();
            this.pnlSearchCriterion.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupCtrlMessages)).BeginInit();
            this.groupCtrlMessages.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlMsgGrid)).BeginInit();
            this.pnlMsgGrid.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlSearchCriterion
            // 
            this.pnlSearchCriterion.Controls.Add(this.propGridSearch);
            this.pnlSearchCriterion.Controls.Add(this.btnFind);
            resources.ApplyResources(this.pnlSearchCriterion, "pnlSearchCriterion");
            this.helpTopicProvider.SetHelpFile(this.pnlSearchCriterion, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlSearchCriterion, "");
            this.pnlSearchCriterion.Name = "pnlSearchCriterion";
            this.toolTip.SetSuperTip(this.pnlSearchCriterion, null);
            // 
            // propGridSearch
            // 
            resources.ApplyResources(this.propGridSearch, "propGridSearch");
            this.helpTopicProvider.SetHelpFile(this.propGridSearch, "");
            this.helpTopicProvider.SetHelpTopic(this.propGridSearch, "");
            this.propGridSearch.Name = "propGridSearch";
            this.propGridSearch.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.toolTip.SetSuperTip(this.propGridSearch, null);
            this.propGridSearch.ToolbarVisible = false;
            // 
            // btnFind
            // 
            resources.ApplyResources(this.btnFind, "btnFind");
            this.helpTopicProvider.SetHelpFile(this.btnFind, "");
            this.helpTopicProvider.SetHelpTopic(this.btnFind, "");
            this.btnFind.Name = "btnFind";
            this.btnFind.Click += new System.EventHandler(this.OnFindButtonClick);
            // 
            // groupCtrlMessages
            // 
            this.groupCtrlMessages.Controls.Add(this.btnAddLang);
            this.groupCtrlMessages.Controls.Add(this.btnDelete);
            this.groupCtrlMessages.Controls.Add(this.btnEdit);
            this.groupCtrlMessages.Controls.Add(this.btnNewMsg);
            this.groupCtrlMessages.Controls.Add(this.lblMsgQuantity);
            this.groupCtrlMessages.Controls.Add(this.gridMessages);
            resources.ApplyResources(this.groupCtrlMessages, "groupCtrlMessages");
            this.helpTopicProvider.SetHelpFile(this.groupCtrlMessages, "");
            this.helpTopicProvider.SetHelpTopic(this.groupCtrlMessages, "");
            this.groupCtrlMessages.Name = "groupCtrlMessages";
            this.toolTip.SetSuperTip(this.groupCtrlMessages, null);
            // 
            // btnAddLang
            // 
            resources.ApplyResources(this.btnAddLang, "btnAddLang");
            this.helpTopicProvider.SetHelpFile(this.btnAddLang, "");
            this.helpTopicProvider.SetHelpTopic(this.btnAddLang, "");
            this.btnAddLang.Name = "btnAddLang";
            this.btnAddLang.Click += new System.EventHandler(this.OnBtnAddLangClick);
            // 
            // btnDelete
            // 
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.helpTopicProvider.SetHelpFile(this.btnDelete, "");
            this.helpTopicProvider.SetHelpTopic(this.btnDelete, "");
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Click += new System.EventHandler(this.OnDeleteMessageButtonClick);
            // 
            // btnEdit
            // 
            resources.ApplyResources(this.btnEdit, "btnEdit");
            this.helpTopicProvider.SetHelpFile(this.btnEdit, "");
            this.helpTopicProvider.SetHelpTopic(this.btnEdit, "");
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Click += new System.EventHandler(this.OnEditMessageButtonClick);
            // 
            // btnNewMsg
            // 
            resources.ApplyResources(this.btnNewMsg, "btnNewMsg");
            this.helpTopicProvider.SetHelpFile(this.btnNewMsg, "");
            this.helpTopicProvider.SetHelpTopic(this.btnNewMsg, "");
            this.btnNewMsg.Name = "btnNewMsg";
            this.btnNewMsg.Click += new System.EventHandler(this.OnNewMessageButtonClick);
            // 
            // lblMsgQuantity
            // 
            resources.ApplyResources(this.lblMsgQuantity, "lblMsgQuantity");
            this.helpTopicProvider.SetHelpFile(this.lblMsgQuantity, "");
            this.helpTopicProvider.SetHelpTopic(this.lblMsgQuantity, "");
            this.lblMsgQuantity.Name = "lblMsgQuantity";
            this.toolTip.SetSuperTip(this.lblMsgQuantity, null);
            // 
            // gridMessages
            // 
            this.gridMessages.AllowCardView = false;
            this.gridMessages.AllowDeleteRow = true;
            this.gridMessages.AllowFilter = Grid.SettingOverride.Disable;
            this.gridMessages.AllowFooter = Grid.SettingOverride.Disable;
            this.gridMessages.AllowGridView = true;
            this.gridMessages.AllowGroup = Grid.SettingOverride.Disable;
            this.gridMessages.AllowInsertRow = true;
            this.gridMessages.AllowOpenAsChart = false;
            this.gridMessages.AllowOpenInPivotGrid = false;
            this.gridMessages.AllowOpenInReportDesigner = false;
            this.gridMessages.AllowOpenInTableBrowser = false;
            this.gridMessages.AllowPreview = false;
            this.gridMessages.AllowSaveToXSD = true;
            this.gridMessages.AllowSort = Grid.SettingOverride.Enable;
            resources.ApplyResources(this.gridMessages, "gridMessages");
            this.gridMessages.AutoBestFit = Grid.SettingOverride.Enable;
            this.gridMessages.AutoPopulateColumns = true;
            this.gridMessages.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.gridMessages.ColumnAutoWidth = false;
            this.gridMessages.ColumnHints = false;
            this.gridMessages.CommitButtonBatchPanel = Grid.SettingOverride.Disable;
            this.gridMessages.Connection = null;
            this.gridMessages.DataSource = null;
            this.gridMessages.DefaultSchema = null;
            this.gridMessages.DisposeOldSource = false;
            this.gridMessages.Editable = false;
            this.gridMessages.ForceReadAll = false;
            this.gridMessages.ForceSingleClickEditing = false;
            this.helpTopicProvider.SetHelpFile(this.gridMessages, "");
            this.helpTopicProvider.SetHelpTopic(this.gridMessages, "");
            this.gridMessages.Name = "gridMessages";
            this.gridMessages.ShowBatchPanel = Grid.SettingOverride.Disable;
            this.gridMessages.ShowContextMenu = false;
            this.gridMessages.ShowLineNumbers = false;
            this.gridMessages.ShowNavigatorPanel = Grid.SettingOverride.Disable;
            this.gridMessages.ShowNavigatorPanelEditButtons = false;
            this.gridMessages.ShowPreview = false;
            this.toolTip.SetSuperTip(this.gridMessages, null);
            this.gridMessages.UseEmbeddedNavigator = false;
            // 
            // pnlMsgGrid
            // 
            resources.ApplyResources(this.pnlMsgGrid, "pnlMsgGrid");
            this.pnlMsgGrid.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlMsgGrid.Controls.Add(this.groupCtrlMessages);
            this.helpTopicProvider.SetHelpFile(this.pnlMsgGrid, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlMsgGrid, "");
            this.pnlMsgGrid.Name = "pnlMsgGrid";
            this.toolTip.SetSuperTip(this.pnlMsgGrid, null);
            // 
            // pnlConfButtons
            // 
            this.pnlConfButtons.ButtonDistance = 8;
            this.pnlConfButtons.ButtonMargin = 4;
            this.pnlConfButtons.ButtonOkExtendedSizeOn = false;
            this.pnlConfButtons.ButtonType = Quest.Toad.Controls.ButtonPanelType.OkCancelHelp;
            this.pnlConfButtons.DefaultResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.pnlConfButtons, "pnlConfButtons");
            this.pnlConfButtons.DrawSeparator = true;
            this.pnlConfButtons.Expanded = false;
            this.helpTopicProvider.SetHelpFile(this.pnlConfButtons, "");
            this.helpTopicProvider.SetHelpTopic(this.pnlConfButtons, "");
            this.pnlConfButtons.Name = "pnlConfButtons";
            this.toolTip.SetSuperTip(this.pnlConfButtons, null);
            // 
            // SlqServerMessagesDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlConfButtons);
            this.Controls.Add(this.pnlMsgGrid);
            this.Controls.Add(this.pnlSearchCriterion);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "SlqServerMessagesDialog";
            this.toolTip.SetSuperTip(this, null);
            ((System.ComponentModel.ISupportInitialize)(this.pnlSearchCriterion)).EndInit();
            this.pnlSearchCriterion.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupCtrlMessages)).EndInit();
            this.groupCtrlMessages.ResumeLayout(false);
            this.groupCtrlMessages.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlMsgGrid)).EndInit();
            this.pnlMsgGrid.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private PanelControl pnlSearchCriterion;
        private GroupControl groupCtrlMessages;
        private BasePropertyGrid propGridSearch;
        private BaseGridControl gridMessages;
        private SimpleButton btnFind;
        private SimpleButton btnEdit;
        private SimpleButton btnNewMsg;
        private ToadLabel lblMsgQuantity;
        private SimpleButton btnDelete;
        private SimpleButton btnAddLang;
        private PanelControl pnlMsgGrid;
        private ButtonPanelControl pnlConfButtons;
    }
}
