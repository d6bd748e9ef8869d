namespace Quest.Toad.SqlServer.Doe.Databases
{
  partial class DatabaseEditFormAzure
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
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DatabaseEditFormAzure));
      this.doePageGeneral = new Quest.Toad.Doe.Base.DoePageControl();
      this.m_textEdit_UsedSpace = new DevExpress.XtraEditors.TextEdit();
      this.comboBoxEdition = new DevExpress.XtraEditors.ComboBoxEdit();
      this.comboBoxDBSize = new DevExpress.XtraEditors.ComboBoxEdit();
      this.doeObjectNameControl = new Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl();
      this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
      this.trlCmbCollation = new Quest.Toad.Doe.Components.TrlComboBoxEdit();
      this.doePageGeneral.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_textEdit_UsedSpace.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.comboBoxEdition.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.comboBoxDBSize.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.trlCmbCollation.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // globalImageListManager
      // 
      this.globalImageListManager.SetGlobalImages(this.toolTip, null);
      // 
      // doePageGeneral
      // 
      this.doePageGeneral.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
      this.doePageGeneral.Controls.Add(this.trlCmbCollation);
      this.doePageGeneral.Controls.Add(this.m_textEdit_UsedSpace);
      this.doePageGeneral.Controls.Add(this.comboBoxEdition);
      this.doePageGeneral.Controls.Add(this.comboBoxDBSize);
      this.doePageGeneral.Controls.Add(this.doeObjectNameControl);
      resources.ApplyResources(this.doePageGeneral, "doePageGeneral");
      this.helpTopicProvider.SetHelpFile(this.doePageGeneral, "");
      this.helpTopicProvider.SetHelpTopic(this.doePageGeneral, "");
      this.doePageGeneral.ImageIndex = 44;
      this.doePageGeneral.Name = "doePageGeneral";
      this.doePageGeneral.ShowLabel = false;
      this.doePageGeneral.ShowPage = true;
      // 
      // m_textEdit_UsedSpace
      // 
      this.helpTopicProvider.SetHelpFile(this.m_textEdit_UsedSpace, "");
      this.helpTopicProvider.SetHelpTopic(this.m_textEdit_UsedSpace, "");
      resources.ApplyResources(this.m_textEdit_UsedSpace, "m_textEdit_UsedSpace");
      this.m_textEdit_UsedSpace.Name = "m_textEdit_UsedSpace";
      this.m_textEdit_UsedSpace.Properties.ReadOnly = true;
      // 
      // comboBoxEdition
      // 
      resources.ApplyResources(this.comboBoxEdition, "comboBoxEdition");
      this.helpTopicProvider.SetHelpFile(this.comboBoxEdition, "");
      this.helpTopicProvider.SetHelpTopic(this.comboBoxEdition, "");
      this.comboBoxEdition.Name = "comboBoxEdition";
      this.comboBoxEdition.Properties.AutoHeight = ((bool)(resources.GetObject("comboBoxEdition.Properties.AutoHeight")));
      this.comboBoxEdition.Properties.Items.AddRange(new object[] {
            resources.GetString("comboBoxEdition.Properties.Items"),
            resources.GetString("comboBoxEdition.Properties.Items1")});
      this.comboBoxEdition.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
      // 
      // comboBoxDBSize
      // 
      resources.ApplyResources(this.comboBoxDBSize, "comboBoxDBSize");
      this.helpTopicProvider.SetHelpFile(this.comboBoxDBSize, "");
      this.helpTopicProvider.SetHelpTopic(this.comboBoxDBSize, "");
      this.comboBoxDBSize.Name = "comboBoxDBSize";
      this.comboBoxDBSize.Properties.AutoHeight = ((bool)(resources.GetObject("comboBoxDBSize.Properties.AutoHeight")));
      this.comboBoxDBSize.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboBoxDBSize.Properties.Buttons"))))});
      this.comboBoxDBSize.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
      // 
      // doeObjectNameControl
      // 
      this.doeObjectNameControl.Appearance.Options.UseFont = true;
      this.doeObjectNameControl.CanGiveFocus = false;
      this.doeObjectNameControl.DatabaseName = "";
      resources.ApplyResources(this.doeObjectNameControl, "doeObjectNameControl");
      this.helpTopicProvider.SetHelpFile(this.doeObjectNameControl, "");
      this.helpTopicProvider.SetHelpTopic(this.doeObjectNameControl, "");
      this.doeObjectNameControl.Name = "doeObjectNameControl";
      this.doeObjectNameControl.ObjectName = "";
      this.doeObjectNameControl.SchemaName = "";
      // 
      // errorProvider
      // 
      this.errorProvider.ContainerControl = this;
      // 
      // trlCmbCollation
      // 
      this.trlCmbCollation.DisplayType = Quest.Toad.GlobalizedProperties.TrlDisplayType.Name;
      this.helpTopicProvider.SetHelpFile(this.trlCmbCollation, "");
      this.helpTopicProvider.SetHelpTopic(this.trlCmbCollation, "");
      this.trlCmbCollation.IsPreExistedSelect = true;
      this.trlCmbCollation.LocalFilterinfo = null;
      resources.ApplyResources(this.trlCmbCollation, "trlCmbCollation");
      this.trlCmbCollation.Name = "trlCmbCollation";
      this.trlCmbCollation.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("trlComboBoxEdit1.Properties.Buttons"))))});
      this.trlCmbCollation.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
      this.trlCmbCollation.ShowClearButton = false;
      this.trlCmbCollation.ShowRestrict = true;
      // 
      // DatabaseEditFormAzure
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.doePageGeneral);
      this.helpTopicProvider.SetHelpFile(this, "toad.chm");
      this.helpTopicProvider.SetHelpTopic(this, "Database_Browser\\Navigate_Object_Editors.htm");
      this.Name = "DatabaseEditFormAzure";
      this.Opacity = 1D;
      this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this.doePageGeneral});
      this.ShowSqlPage = true;
      this.Controls.SetChildIndex(this.doePageGeneral, 0);
      this.doePageGeneral.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.m_textEdit_UsedSpace.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.comboBoxEdition.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.comboBoxDBSize.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.trlCmbCollation.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    private Quest.Toad.Doe.Base.DoePageControl doePageGeneral;
    private Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl doeObjectNameControl;
    private DevExpress.XtraEditors.ComboBoxEdit comboBoxDBSize;
    private System.Windows.Forms.ErrorProvider errorProvider;
    private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdition;
    private DevExpress.XtraEditors.TextEdit m_textEdit_UsedSpace;
    private Quest.Toad.Doe.Components.TrlComboBoxEdit trlCmbCollation;
  }
}
