namespace Quest.Toad.SqlServer.Doe.Users
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using Quest.Toad.Controls;
    using Quest.Toad.Doe.Components;
    using Quest.Toad.GlobalizedProperties;
    using Quest.Toad.SqlServer.Doe.Base;
    using Quest.Toad.SqlServer.Doe.Common.Controls;

    public sealed partial class UserEditControl
    {
        private System.ComponentModel.IContainer components;
        private TrlComboBoxEditWithImages comboBoxDatabase;
        private BasePropertyGrid lpg;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel2;
        private BaseGridControl gridSchemas;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private BaseGridControl gridRoles;
        private NJFLib.Controls.CollapsibleSplitter splitter1;
        private System.Windows.Forms.Panel panel0;
        private HeaderControl DOEHeaderControl;
        private TrlComboBoxEditWithImages comboBoxUserType;
        private GlobalImageListManager globalImageListManager1;
        private TextEdit tePasswordConfirm;
        private TextEdit tePasswordMain;
        private TrlComboBoxEditWithImages trlCmbKeys;
        private TrlComboBoxEditWithImages trlCmbDefSchema;
        private TrlComboBoxEditWithImages trlCmbDefLanguage;
        private TrlComboBoxEditWithImages trlCmbSqlServerLogins;
        private TrlComboBoxEditWithImages trlcmbCertificates;
        private TextBoxAndButtonControl teWindowsPrincipalName;
        private TextEdit teUserName;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserEditControl));
            this.comboBoxDatabase = new TrlComboBoxEditWithImages();
            this.lpg = new BasePropertyGrid();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.gridRoles = new BaseGridControl();
            this.splitter1 = new NJFLib.Controls.CollapsibleSplitter();
            this.panel2 = new System.Windows.Forms.Panel();
            this.gridSchemas = new BaseGridControl();
            this.label1 = new System.Windows.Forms.Label();
            this.panel0 = new System.Windows.Forms.Panel();
            this.comboBoxUserType = new TrlComboBoxEditWithImages();
            this.teWindowsPrincipalName = new TextBoxAndButtonControl();
            this.teUserName = new TextEdit();
            this.tePasswordConfirm = new TextEdit();
            this.tePasswordMain = new TextEdit();
            this.trlCmbKeys = new TrlComboBoxEditWithImages();
            this.trlCmbDefSchema = new TrlComboBoxEditWithImages();
            this.trlCmbDefLanguage = new TrlComboBoxEditWithImages();
            this.trlCmbSqlServerLogins = new TrlComboBoxEditWithImages();
            this.trlcmbCertificates = new TrlComboBoxEditWithImages();
            this.DOEHeaderControl = new HeaderControl();
            this.globalImageListManager1 = new GlobalImageListManager(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxDatabase.Properties)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridRoles)).BeginInit();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridSchemas)).BeginInit();
            this.panel0.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxUserType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.teUserName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tePasswordConfirm.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tePasswordMain.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trlCmbKeys.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trlCmbDefSchema.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trlCmbDefLanguage.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trlCmbSqlServerLogins.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trlcmbCertificates.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip
            // 
            this.globalImageListManager1.SetGlobalImages(this.toolTip, null);
            // 
            // comboBoxDatabase
            // 
            this.comboBoxDatabase.DisplayType = TrlDisplayType.FullName;
            this.helpTopicProvider.SetHelpFile(this.comboBoxDatabase, "");
            this.helpTopicProvider.SetHelpTopic(this.comboBoxDatabase, "");
            this.comboBoxDatabase.IsPreExistedSelect = false;
            this.comboBoxDatabase.LocalFilterinfo = null;
            resources.ApplyResources(this.comboBoxDatabase, "comboBoxDatabase");
            this.comboBoxDatabase.Name = "comboBoxDatabase";
            this.comboBoxDatabase.Properties.AutoHeight = ((bool)(resources.GetObject("comboBoxDatabase.Properties.AutoHeight")));
            this.comboBoxDatabase.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(((ButtonPredefines)(resources.GetObject("comboBoxDatabase.Properties.Buttons"))))});
            this.comboBoxDatabase.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
            this.comboBoxDatabase.ShowRestrict = true;
            this.comboBoxDatabase.TextChanged += new System.EventHandler(this.comboBoxDatabase_TextChanged);
            // 
            // lpg
            // 
            this.lpg.BackColor = System.Drawing.Color.Transparent;
            this.helpTopicProvider.SetHelpFile(this.lpg, "");
            this.helpTopicProvider.SetHelpTopic(this.lpg, "");
            resources.ApplyResources(this.lpg, "lpg");
            this.lpg.Name = "lpg";
            this.lpg.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.lpg.ToolbarVisible = false;
            this.lpg.ToolbarVisibleWithoutFail = false;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.splitter1);
            this.panel1.Controls.Add(this.panel2);
            resources.ApplyResources(this.panel1, "panel1");
            this.helpTopicProvider.SetHelpFile(this.panel1, "");
            this.helpTopicProvider.SetHelpTopic(this.panel1, "");
            this.panel1.Name = "panel1";
            this.panel1.SizeChanged += new System.EventHandler(this.panel1_SizeChanged);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.gridRoles);
            this.panel3.Controls.Add(this.label2);
            resources.ApplyResources(this.panel3, "panel3");
            this.helpTopicProvider.SetHelpFile(this.panel3, "");
            this.helpTopicProvider.SetHelpTopic(this.panel3, "");
            this.panel3.MinimumSize = new System.Drawing.Size(100, 74);
            this.panel3.Name = "panel3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.globalImageListManager1.SetGlobalImages(this.label2, null);
            this.helpTopicProvider.SetHelpFile(this.label2, "");
            this.helpTopicProvider.SetHelpTopic(this.label2, "");
            this.label2.Name = "label2";
            // 
            // gridRoles
            // 
            this.gridRoles.AllowCustomEditorsForNonFastTableDataSource = true;
            this.gridRoles.AllowSendToLocalStorage = true;
            this.gridRoles.AllowSendToVisualization = true;
            this.gridRoles.AllowTransformAndCleanse = true;
            this.gridRoles.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.gridRoles.ConfirmationRowDeletion = false;
            resources.ApplyResources(this.gridRoles, "gridRoles");
            this.helpTopicProvider.SetHelpFile(this.gridRoles, "");
            this.helpTopicProvider.SetHelpTopic(this.gridRoles, "");
            this.gridRoles.Name = "gridRoles";
            this.gridRoles.ResetPropertyEditableOnThis = null;
            this.gridRoles.ShowContextMenu = false;
            this.gridRoles.ShowNavigatorPanelEditButtons = true;
            this.gridRoles.UseEmbeddedNavigator = true;
            // 
            // splitter1
            // 
            this.splitter1.AnimationDelay = 20;
            this.splitter1.AnimationStep = 20;
            this.splitter1.BackColor = System.Drawing.SystemColors.Control;
            this.splitter1.BorderStyle3D = System.Windows.Forms.Border3DStyle.Flat;
            this.splitter1.ControlToHide = null;
            this.splitter1.ExpandParentForm = false;
            this.helpTopicProvider.SetHelpFile(this.splitter1, "");
            this.helpTopicProvider.SetHelpTopic(this.splitter1, "");
            this.splitter1.HotColor = System.Drawing.SystemColors.ControlLight;
            resources.ApplyResources(this.splitter1, "splitter1");
            this.splitter1.Name = "splitReports";
            this.splitter1.TabStop = false;
            this.splitter1.UseAnimations = false;
            this.splitter1.VisualStyle = NJFLib.Controls.VisualStyles.XP;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Transparent;
            this.panel2.Controls.Add(this.panel0);
            this.panel2.Controls.Add(this.lpg);
            this.panel2.Controls.Add(this.gridSchemas);
            this.panel2.Controls.Add(this.label1);
            resources.ApplyResources(this.panel2, "panel2");
            this.helpTopicProvider.SetHelpFile(this.panel2, "");
            this.helpTopicProvider.SetHelpTopic(this.panel2, "");
            this.panel2.Name = "panel2";
            // 
            // gridSchemas
            // 
            this.gridSchemas.AllowCustomEditorsForNonFastTableDataSource = true;
            this.gridSchemas.AllowSendToLocalStorage = true;
            this.gridSchemas.AllowSendToVisualization = true;
            this.gridSchemas.AllowTransformAndCleanse = true;
            this.gridSchemas.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.gridSchemas.ConfirmationRowDeletion = false;
            resources.ApplyResources(this.gridSchemas, "gridSchemas");
            this.helpTopicProvider.SetHelpFile(this.gridSchemas, "");
            this.helpTopicProvider.SetHelpTopic(this.gridSchemas, "");
            this.gridSchemas.Name = "gridSchemas";
            this.gridSchemas.ResetPropertyEditableOnThis = null;
            this.gridSchemas.ShowContextMenu = false;
            this.gridSchemas.ShowNavigatorPanelEditButtons = true;
            this.gridSchemas.UseEmbeddedNavigator = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.globalImageListManager1.SetGlobalImages(this.label1, null);
            this.helpTopicProvider.SetHelpFile(this.label1, "");
            this.helpTopicProvider.SetHelpTopic(this.label1, "");
            this.label1.Name = "label1";
            // 
            // panel0
            // 
            this.panel0.BackColor = System.Drawing.Color.Transparent;
            this.panel0.Controls.Add(this.comboBoxUserType);
            this.panel0.Controls.Add(this.teWindowsPrincipalName);
            this.panel0.Controls.Add(this.teUserName);
            this.panel0.Controls.Add(this.tePasswordConfirm);
            this.panel0.Controls.Add(this.comboBoxDatabase);
            this.panel0.Controls.Add(this.tePasswordMain);
            this.panel0.Controls.Add(this.trlCmbKeys);
            this.panel0.Controls.Add(this.trlCmbDefSchema);
            this.panel0.Controls.Add(this.trlCmbDefLanguage);
            this.panel0.Controls.Add(this.trlCmbSqlServerLogins);
            this.panel0.Controls.Add(this.trlcmbCertificates);
            this.helpTopicProvider.SetHelpFile(this.panel0, "");
            this.helpTopicProvider.SetHelpTopic(this.panel0, "");
            resources.ApplyResources(this.panel0, "panel0");
            this.panel0.Name = "panel0";
            // 
            // comboBoxUserType
            // 
            resources.ApplyResources(this.comboBoxUserType, "comboBoxUserType");
            this.comboBoxUserType.DisplayType = TrlDisplayType.FullName;
            this.helpTopicProvider.SetHelpFile(this.comboBoxUserType, "");
            this.helpTopicProvider.SetHelpTopic(this.comboBoxUserType, "");
            this.comboBoxUserType.IsPreExistedSelect = false;
            this.comboBoxUserType.LocalFilterinfo = null;
            this.comboBoxUserType.MinimumSize = new System.Drawing.Size(50, 24);
            this.comboBoxUserType.Name = "comboBoxUserType";
            this.comboBoxUserType.Properties.AutoComplete = false;
            this.comboBoxUserType.Properties.AutoHeight = ((bool)(resources.GetObject("comboBoxUserType.Properties.AutoHeight")));
            this.comboBoxUserType.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(((ButtonPredefines)(resources.GetObject("comboBoxUserType.Properties.Buttons"))))});
            this.comboBoxUserType.Properties.DropDownRows = 15;
            this.comboBoxUserType.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
            this.comboBoxUserType.ShowRestrict = true;
            this.comboBoxUserType.TextChanged += new System.EventHandler(this.comboBoxUserType_TextChanged);
            // 
            // teWindowsPrincipalName
            // 
            this.teWindowsPrincipalName.CanGiveFocus = false;
            this.teWindowsPrincipalName.ControlToFocus = null;
            this.helpTopicProvider.SetHelpFile(this.teWindowsPrincipalName, "");
            this.helpTopicProvider.SetHelpTopic(this.teWindowsPrincipalName, "");
            this.teWindowsPrincipalName.IsTextReadOnly = false;
            resources.ApplyResources(this.teWindowsPrincipalName, "teWindowsPrincipalName");
            this.teWindowsPrincipalName.Name = "teWindowsPrincipalName";
            this.teWindowsPrincipalName.TextValue = "";
            // 
            // teUserName
            // 
            this.helpTopicProvider.SetHelpFile(this.teUserName, "");
            this.helpTopicProvider.SetHelpTopic(this.teUserName, "");
            resources.ApplyResources(this.teUserName, "teUserName");
            this.teUserName.Name = "teUserName";
            // 
            // tePasswordConfirm
            // 
            this.helpTopicProvider.SetHelpFile(this.tePasswordConfirm, "");
            this.helpTopicProvider.SetHelpTopic(this.tePasswordConfirm, "");
            resources.ApplyResources(this.tePasswordConfirm, "tePasswordConfirm");
            this.tePasswordConfirm.Name = "tePasswordConfirm";
            this.tePasswordConfirm.Properties.UseSystemPasswordChar = true;
            // 
            // tePasswordMain
            // 
            this.helpTopicProvider.SetHelpFile(this.tePasswordMain, "");
            this.helpTopicProvider.SetHelpTopic(this.tePasswordMain, "");
            resources.ApplyResources(this.tePasswordMain, "tePasswordMain");
            this.tePasswordMain.Name = "tePasswordMain";
            this.tePasswordMain.Properties.UseSystemPasswordChar = true;
            // 
            // trlCmbKeys
            // 
            resources.ApplyResources(this.trlCmbKeys, "trlCmbKeys");
            this.trlCmbKeys.DisplayType = TrlDisplayType.FullName;
            this.helpTopicProvider.SetHelpFile(this.trlCmbKeys, "");
            this.helpTopicProvider.SetHelpTopic(this.trlCmbKeys, "");
            this.trlCmbKeys.IsPreExistedSelect = false;
            this.trlCmbKeys.LocalFilterinfo = null;
            this.trlCmbKeys.MinimumSize = new System.Drawing.Size(50, 24);
            this.trlCmbKeys.Name = "trlCmbKeys";
            this.trlCmbKeys.Properties.AutoComplete = false;
            this.trlCmbKeys.Properties.AutoHeight = ((bool)(resources.GetObject("trlCmbKeys.Properties.AutoHeight")));
            this.trlCmbKeys.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(((ButtonPredefines)(resources.GetObject("trlCmbKeys.Properties.Buttons"))))});
            this.trlCmbKeys.Properties.DropDownRows = 15;
            this.trlCmbKeys.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
            this.trlCmbKeys.ShowRestrict = true;
            // 
            // trlCmbDefSchema
            // 
            resources.ApplyResources(this.trlCmbDefSchema, "trlCmbDefSchema");
            this.trlCmbDefSchema.DisplayType = TrlDisplayType.FullName;
            this.helpTopicProvider.SetHelpFile(this.trlCmbDefSchema, "");
            this.helpTopicProvider.SetHelpTopic(this.trlCmbDefSchema, "");
            this.trlCmbDefSchema.IsPreExistedSelect = false;
            this.trlCmbDefSchema.LocalFilterinfo = null;
            this.trlCmbDefSchema.MinimumSize = new System.Drawing.Size(50, 24);
            this.trlCmbDefSchema.Name = "trlCmbDefSchema";
            this.trlCmbDefSchema.Properties.AutoComplete = false;
            this.trlCmbDefSchema.Properties.AutoHeight = ((bool)(resources.GetObject("trlCmbDefSchema.Properties.AutoHeight")));
            this.trlCmbDefSchema.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(((ButtonPredefines)(resources.GetObject("trlCmbDefSchema.Properties.Buttons"))))});
            this.trlCmbDefSchema.Properties.DropDownRows = 15;
            this.trlCmbDefSchema.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
            this.trlCmbDefSchema.ShowRestrict = true;
            // 
            // trlCmbDefLanguage
            // 
            resources.ApplyResources(this.trlCmbDefLanguage, "trlCmbDefLanguage");
            this.trlCmbDefLanguage.DisplayType = TrlDisplayType.FullName;
            this.helpTopicProvider.SetHelpFile(this.trlCmbDefLanguage, "");
            this.helpTopicProvider.SetHelpTopic(this.trlCmbDefLanguage, "");
            this.trlCmbDefLanguage.IsPreExistedSelect = false;
            this.trlCmbDefLanguage.LocalFilterinfo = null;
            this.trlCmbDefLanguage.MinimumSize = new System.Drawing.Size(50, 24);
            this.trlCmbDefLanguage.Name = "trlCmbDefLanguage";
            this.trlCmbDefLanguage.Properties.AutoComplete = false;
            this.trlCmbDefLanguage.Properties.AutoHeight = ((bool)(resources.GetObject("trlCmbDefLanguage.Properties.AutoHeight")));
            this.trlCmbDefLanguage.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(((ButtonPredefines)(resources.GetObject("trlCmbDefLanguage.Properties.Buttons"))))});
            this.trlCmbDefLanguage.Properties.DropDownRows = 15;
            this.trlCmbDefLanguage.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
            this.trlCmbDefLanguage.ShowRestrict = true;
            // 
            // trlCmbSqlServerLogins
            // 
            resources.ApplyResources(this.trlCmbSqlServerLogins, "trlCmbSqlServerLogins");
            this.trlCmbSqlServerLogins.DisplayType = TrlDisplayType.FullName;
            this.helpTopicProvider.SetHelpFile(this.trlCmbSqlServerLogins, "");
            this.helpTopicProvider.SetHelpTopic(this.trlCmbSqlServerLogins, "");
            this.trlCmbSqlServerLogins.IsPreExistedSelect = false;
            this.trlCmbSqlServerLogins.LocalFilterinfo = null;
            this.trlCmbSqlServerLogins.MinimumSize = new System.Drawing.Size(50, 24);
            this.trlCmbSqlServerLogins.Name = "trlCmbSqlServerLogins";
            this.trlCmbSqlServerLogins.Properties.AutoComplete = false;
            this.trlCmbSqlServerLogins.Properties.AutoHeight = ((bool)(resources.GetObject("trlCmbSqlServerLogins.Properties.AutoHeight")));
            this.trlCmbSqlServerLogins.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(((ButtonPredefines)(resources.GetObject("trlCmbSqlServerLogins.Properties.Buttons"))))});
            this.trlCmbSqlServerLogins.Properties.DropDownRows = 15;
            this.trlCmbSqlServerLogins.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
            this.trlCmbSqlServerLogins.ShowRestrict = true;
            // 
            // trlcmbCertificates
            // 
            resources.ApplyResources(this.trlcmbCertificates, "trlcmbCertificates");
            this.trlcmbCertificates.DisplayType = TrlDisplayType.FullName;
            this.helpTopicProvider.SetHelpFile(this.trlcmbCertificates, "");
            this.helpTopicProvider.SetHelpTopic(this.trlcmbCertificates, "");
            this.trlcmbCertificates.IsPreExistedSelect = false;
            this.trlcmbCertificates.LocalFilterinfo = null;
            this.trlcmbCertificates.MinimumSize = new System.Drawing.Size(50, 24);
            this.trlcmbCertificates.Name = "trlcmbCertificates";
            this.trlcmbCertificates.Properties.AutoComplete = false;
            this.trlcmbCertificates.Properties.AutoHeight = ((bool)(resources.GetObject("trlcmbCertificates.Properties.AutoHeight")));
            this.trlcmbCertificates.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(((ButtonPredefines)(resources.GetObject("trlcmbCertificates.Properties.Buttons"))))});
            this.trlcmbCertificates.Properties.DropDownRows = 15;
            this.trlcmbCertificates.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
            this.trlcmbCertificates.ShowRestrict = true;
            // 
            // DOEHeaderControl
            // 
            resources.ApplyResources(this.DOEHeaderControl, "DOEHeaderControl");
            this.helpTopicProvider.SetHelpFile(this.DOEHeaderControl, "");
            this.helpTopicProvider.SetHelpTopic(this.DOEHeaderControl, "");
            this.DOEHeaderControl.MinimumSize = new System.Drawing.Size(400, 50);
            this.DOEHeaderControl.Name = "DOEHeaderControl";
            // 
            // UserEditControl
            // 
            this.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("UserEditControl.Appearance.BackColor")));
            this.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.DOEHeaderControl);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.Name = "UserEditControl";
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxDatabase.Properties)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridRoles)).EndInit();
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridSchemas)).EndInit();
            this.panel0.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxUserType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.teUserName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tePasswordConfirm.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tePasswordMain.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trlCmbKeys.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trlCmbDefSchema.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trlCmbDefLanguage.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trlCmbSqlServerLogins.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trlcmbCertificates.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
