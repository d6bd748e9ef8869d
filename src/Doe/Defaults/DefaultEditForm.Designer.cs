namespace Quest.Toad.SqlServer.Doe.Defaults
{
	public partial class DefaultEditForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Windows Form Designer generated code

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefaultEditForm));
			this._doePageControlGeneral = new Quest.Toad.Doe.Base.DoePageControl();
			this._objectNameControlDefault = new Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl();
			this._defaultPropertiesEditorControlProperties = new Quest.Toad.SqlServer.Doe.Defaults.DefaultPropertiesEditorControl();
			this._doePageControlColumns = new Quest.Toad.Doe.Base.DoePageControl();
			this._defaultBoundColumnsControlColumns = new Quest.Toad.SqlServer.Doe.Defaults.DefaultBoundColumnsControl();
			this._doePageControlUDTs = new Quest.Toad.Doe.Base.DoePageControl();
			this._defaultBoundUDTsControl = new Quest.Toad.SqlServer.Doe.Defaults.DefaultBoundUDTsControl();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this._checkBoxQI = new DevExpress.XtraEditors.CheckEdit();
			this._textEditDefaultValue = new DevExpress.XtraEditors.TextEdit();
			this._doePageControlGeneral.SuspendLayout();
			this._doePageControlColumns.SuspendLayout();
			this._doePageControlUDTs.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._checkBoxQI.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._textEditDefaultValue.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// toolTip
			// 
			globalImageListManager.SetGlobalImages(this.toolTip, null);
			// 
			// _doePageControlGeneral
			// 
			this._doePageControlGeneral.Controls.Add(this._checkBoxQI);
			this._doePageControlGeneral.Controls.Add(this._textEditDefaultValue);
			this._doePageControlGeneral.Controls.Add(this._objectNameControlDefault);
			this._doePageControlGeneral.Controls.Add(this._defaultPropertiesEditorControlProperties);
			this._doePageControlGeneral.Description = null;
			this.helpTopicProvider.SetHelpFile(this._doePageControlGeneral, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this._doePageControlGeneral, "Defaults\\Define_Default_Properties.htm");
			this._doePageControlGeneral.ImageIndex = 44;
			resources.ApplyResources(this._doePageControlGeneral, "_doePageControlGeneral");
			this._doePageControlGeneral.Name = "_doePageControlGeneral";
			this._doePageControlGeneral.ShowLabel = false;
			this._doePageControlGeneral.ShowPage = true;
			// 
			// _objectNameControlDefault
			// 
			this._objectNameControlDefault.Appearance.Options.UseFont = true;
			this._objectNameControlDefault.CanGiveFocus = false;
			this._objectNameControlDefault.DatabaseName = "";
			resources.ApplyResources(this._objectNameControlDefault, "_objectNameControlDefault");
			this.helpTopicProvider.SetHelpFile(this._objectNameControlDefault, "");
			this.helpTopicProvider.SetHelpTopic(this._objectNameControlDefault, "");
			this._objectNameControlDefault.Name = "_objectNameControlDefault";
			this._objectNameControlDefault.ObjectName = "";
			this._objectNameControlDefault.SchemaName = "";
			// 
			// _defaultPropertiesEditorControlProperties
			// 
			resources.ApplyResources(this._defaultPropertiesEditorControlProperties, "_defaultPropertiesEditorControlProperties");
			this._defaultPropertiesEditorControlProperties.DefaultValue = "";
			this.helpTopicProvider.SetHelpFile(this._defaultPropertiesEditorControlProperties, "");
			this.helpTopicProvider.SetHelpTopic(this._defaultPropertiesEditorControlProperties, "");
			this._defaultPropertiesEditorControlProperties.Name = "_defaultPropertiesEditorControlProperties";
			this._defaultPropertiesEditorControlProperties.QI = true;
			// 
			// _doePageControlColumns
			// 
			this._doePageControlColumns.Controls.Add(this._defaultBoundColumnsControlColumns);
			this._doePageControlColumns.Description = null;
			this.helpTopicProvider.SetHelpFile(this._doePageControlColumns, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this._doePageControlColumns, "Defaults\\Bind_Columns.htm");
			this._doePageControlColumns.ImageIndex = 44;
			resources.ApplyResources(this._doePageControlColumns, "_doePageControlColumns");
			this._doePageControlColumns.Name = "_doePageControlColumns";
			this._doePageControlColumns.ShowLabel = false;
			this._doePageControlColumns.ShowPage = true;
			// 
			// _defaultBoundColumnsControlColumns
			// 
			resources.ApplyResources(this._defaultBoundColumnsControlColumns, "_defaultBoundColumnsControlColumns");
			this.helpTopicProvider.SetHelpFile(this._defaultBoundColumnsControlColumns, "");
			this.helpTopicProvider.SetHelpTopic(this._defaultBoundColumnsControlColumns, "");
			this._defaultBoundColumnsControlColumns.Name = "_defaultBoundColumnsControlColumns";
			this._defaultBoundColumnsControlColumns.TabStop = false;
			// 
			// _doePageControlUDTs
			// 
			this._doePageControlUDTs.Controls.Add(this._defaultBoundUDTsControl);
			this._doePageControlUDTs.Description = null;
			this.helpTopicProvider.SetHelpFile(this._doePageControlUDTs, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this._doePageControlUDTs, "Defaults\\Bind_UDDTs.htm");
			this._doePageControlUDTs.ImageIndex = 44;
			resources.ApplyResources(this._doePageControlUDTs, "_doePageControlUDTs");
			this._doePageControlUDTs.Name = "_doePageControlUDTs";
			this._doePageControlUDTs.ShowLabel = false;
			this._doePageControlUDTs.ShowPage = true;
			// 
			// _defaultBoundUDTsControl
			// 
			resources.ApplyResources(this._defaultBoundUDTsControl, "_defaultBoundUDTsControl");
			this.helpTopicProvider.SetHelpFile(this._defaultBoundUDTsControl, "");
			this.helpTopicProvider.SetHelpTopic(this._defaultBoundUDTsControl, "");
			this._defaultBoundUDTsControl.Name = "_defaultBoundUDTsControl";
			this._defaultBoundUDTsControl.TabStop = false;
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// _checkBoxQI
			// 
			resources.ApplyResources(this._checkBoxQI, "_checkBoxQI");
			this.helpTopicProvider.SetHelpFile(this._checkBoxQI, "");
			this.helpTopicProvider.SetHelpTopic(this._checkBoxQI, "");
			this._checkBoxQI.Name = "_checkBoxQI";
			this._checkBoxQI.Properties.Caption = resources.GetString("checkBoxQI.Properties.Caption");
			// 
			// _textEditDefaultValue
			// 
			resources.ApplyResources(this._textEditDefaultValue, "_textEditDefaultValue");
			this.helpTopicProvider.SetHelpFile(this._textEditDefaultValue, "");
			this.helpTopicProvider.SetHelpTopic(this._textEditDefaultValue, "");
			this._textEditDefaultValue.Name = "_textEditDefaultValue";
			this._textEditDefaultValue.Properties.AutoHeight = ((bool)(resources.GetObject("_textEditValue.Properties.AutoHeight")));
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this._doePageControlUDTs);
			this.Controls.Add(this._doePageControlColumns);
			this.Controls.Add(this._doePageControlGeneral);
			this.helpTopicProvider.SetHelpFile(this, "TS20.chm");
			this.helpTopicProvider.SetHelpTopic(this, "Defaults\\Define_Default_Properties.htm");
			this.Name = "DefaultEditForm";
			this.Pages.AddRange(new Quest.Toad.Doe.Base.DoePageControl[] {
            this._doePageControlGeneral,
            this._doePageControlColumns,
            this._doePageControlUDTs});
			this.ShowRefresh = true;
			this.ShowSqlPage = true;
			this.Controls.SetChildIndex(this._doePageControlGeneral, 0);
			this.Controls.SetChildIndex(this._doePageControlColumns, 0);
			this.Controls.SetChildIndex(this._doePageControlUDTs, 0);
			this._doePageControlGeneral.ResumeLayout(false);
			this._doePageControlColumns.ResumeLayout(false);
			this._doePageControlUDTs.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._checkBoxQI.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._textEditDefaultValue.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private Quest.Toad.Doe.Base.DoePageControl _doePageControlGeneral;
		private Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl _objectNameControlDefault;
		private DefaultPropertiesEditorControl _defaultPropertiesEditorControlProperties;
		private Quest.Toad.Doe.Base.DoePageControl _doePageControlColumns;
		private DefaultBoundColumnsControl _defaultBoundColumnsControlColumns;
		private Quest.Toad.Doe.Base.DoePageControl _doePageControlUDTs;
		private DefaultBoundUDTsControl _defaultBoundUDTsControl;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private DevExpress.XtraEditors.CheckEdit _checkBoxQI;
		private DevExpress.XtraEditors.TextEdit _textEditDefaultValue;
	}
}
