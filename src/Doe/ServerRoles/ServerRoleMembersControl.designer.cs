using Quest.Toad.SqlServer.Doe.Base;

namespace Quest.Toad.SqlServer.Doe.ServerRoles
{

  partial class ServerRoleMembersControl
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    private BaseGridControl grid;
    private System.Windows.Forms.Panel panel2;
    private DevExpress.XtraEditors.SimpleButton buttonSetAll;
    private DevExpress.XtraEditors.SimpleButton buttonRestoreOriginal;
    private DevExpress.XtraEditors.SimpleButton buttonDropAll;
    private Quest.Toad.SqlServer.Doe.Base.SqlServerTrlComboBoxEdit comboBoxOwner;
    private Quest.Toad.SqlServer.Doe.Base.SqlServerTrlComboBoxEdit comboBoxRoleName;
    private Quest.Toad.SqlServer.Doe.Common.Controls.HeaderControl headerControl;


    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null) {
          components.Dispose();
        }
        if (_baseView != null) {
          _baseView.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerRoleMembersControl));
        this.grid = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
        this.comboBoxRoleName = new Quest.Toad.SqlServer.Doe.Base.SqlServerTrlComboBoxEdit();
        this.comboBoxOwner = new Quest.Toad.SqlServer.Doe.Base.SqlServerTrlComboBoxEdit();
        this.panel2 = new System.Windows.Forms.Panel();
        this.buttonRestoreOriginal = new DevExpress.XtraEditors.SimpleButton();
        this.buttonDropAll = new DevExpress.XtraEditors.SimpleButton();
        this.buttonSetAll = new DevExpress.XtraEditors.SimpleButton();
        this.headerControl = new Quest.Toad.SqlServer.Doe.Common.Controls.HeaderControl();
        ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.comboBoxRoleName.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.comboBoxOwner.Properties)).BeginInit();
        this.panel2.SuspendLayout();
        this.SuspendLayout();
        // 
        // grid
        // 
        this.grid.AllowSendToVisualization = true;
        this.grid.AllowTransformAndCleanse = true;
        resources.ApplyResources(this.grid, "grid");
        this.grid.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("grid.Appearance.BackColor")));
        this.grid.Appearance.Options.UseBackColor = true;
        this.grid.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
        this.grid.ConfirmationRowDeletion = false;
        this.grid.Connection = null;
        this.grid.Editable = false;
        this.helpTopicProvider.SetHelpFile(this.grid, "");
        this.helpTopicProvider.SetHelpTopic(this.grid, "");
        this.grid.Name = "grid";
        this.grid.ResetPropertyEditableOnThis = null;
        this.grid.ShowContextMenu = false;
        this.grid.ShowNavigatorPanelEditButtons = true;
        this.grid.UseEmbeddedNavigator = true;
        // 
        // comboBoxRoleName
        // 
        resources.ApplyResources(this.comboBoxRoleName, "comboBoxRoleName");
        this.comboBoxRoleName.DisplayType = Quest.Toad.GlobalizedProperties.TrlDisplayType.Text;
        this.helpTopicProvider.SetHelpFile(this.comboBoxRoleName, "");
        this.helpTopicProvider.SetHelpTopic(this.comboBoxRoleName, "");
        this.comboBoxRoleName.IsPreExistedSelect = false;
        this.comboBoxRoleName.LocalFilterinfo = null;
        this.comboBoxRoleName.Name = "comboBoxRoleName";
        this.comboBoxRoleName.Properties.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.Never;
        this.comboBoxRoleName.ShowRestrict = true;
        // 
        // comboBoxOwner
        // 
        resources.ApplyResources(this.comboBoxOwner, "comboBoxOwner");
        this.comboBoxOwner.DisplayType = Quest.Toad.GlobalizedProperties.TrlDisplayType.Text;
        this.helpTopicProvider.SetHelpFile(this.comboBoxOwner, "");
        this.helpTopicProvider.SetHelpTopic(this.comboBoxOwner, "");
        this.comboBoxOwner.IsPreExistedSelect = false;
        this.comboBoxOwner.LocalFilterinfo = null;
        this.comboBoxOwner.Name = "comboBoxOwner";
        this.comboBoxOwner.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboBoxOwner.Properties.Buttons"))))});
        this.comboBoxOwner.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
        this.comboBoxOwner.ShowRestrict = true;
        // 
        // panel2
        // 
        this.panel2.Controls.Add(this.buttonRestoreOriginal);
        this.panel2.Controls.Add(this.buttonDropAll);
        this.panel2.Controls.Add(this.buttonSetAll);
        this.panel2.Controls.Add(this.grid);
        resources.ApplyResources(this.panel2, "panel2");
        this.helpTopicProvider.SetHelpFile(this.panel2, "");
        this.helpTopicProvider.SetHelpTopic(this.panel2, "");
        this.panel2.Name = "panel2";
        // 
        // buttonRestoreOriginal
        // 
        resources.ApplyResources(this.buttonRestoreOriginal, "buttonRestoreOriginal");
        this.helpTopicProvider.SetHelpFile(this.buttonRestoreOriginal, "");
        this.helpTopicProvider.SetHelpTopic(this.buttonRestoreOriginal, "");
        this.buttonRestoreOriginal.Name = "buttonRestoreOriginal";
        this.buttonRestoreOriginal.Click += new System.EventHandler(this.buttonRestoreOriginal_Click);
        // 
        // buttonDropAll
        // 
        resources.ApplyResources(this.buttonDropAll, "buttonDropAll");
        this.helpTopicProvider.SetHelpFile(this.buttonDropAll, "");
        this.helpTopicProvider.SetHelpTopic(this.buttonDropAll, "");
        this.buttonDropAll.Name = "buttonDropAll";
        this.buttonDropAll.Click += new System.EventHandler(this.buttonDropAll_Click);
        // 
        // buttonSetAll
        // 
        resources.ApplyResources(this.buttonSetAll, "buttonSetAll");
        this.helpTopicProvider.SetHelpFile(this.buttonSetAll, "");
        this.helpTopicProvider.SetHelpTopic(this.buttonSetAll, "");
        this.buttonSetAll.Name = "buttonSetAll";
        this.buttonSetAll.Click += new System.EventHandler(this.buttonSetAll_Click);
        // 
        // headerControl
        // 
        resources.ApplyResources(this.headerControl, "headerControl");
        this.helpTopicProvider.SetHelpFile(this.headerControl, "");
        this.helpTopicProvider.SetHelpTopic(this.headerControl, "");
        this.headerControl.MinimumSize = new System.Drawing.Size(200, 26);
        this.headerControl.Name = "headerControl";
        // 
        // ServerRoleMembersControl
        // 
        this.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("ServerRoleMembersControl.Appearance.BackColor")));
        this.Appearance.Options.UseBackColor = true;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.comboBoxOwner);
        this.Controls.Add(this.comboBoxRoleName);
        this.Controls.Add(this.panel2);
        this.Controls.Add(this.headerControl);
        this.helpTopicProvider.SetHelpFile(this, "");
        this.helpTopicProvider.SetHelpTopic(this, "");
        this.Name = "ServerRoleMembersControl";
        ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.comboBoxRoleName.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.comboBoxOwner.Properties)).EndInit();
        this.panel2.ResumeLayout(false);
        this.ResumeLayout(false);

    }

    #endregion
  }
}
