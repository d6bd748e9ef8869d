namespace Quest.Toad.SqlServer.Doe.ServerProperties
{
	partial class StartupParametersControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
				if ( this._gridViewParameters != null )
				{
					this._gridViewParameters.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(global::Quest.Toad.SqlServer.Doe.ServerProperties.StartupParametersControl));
			this._panelProperties = new System.Windows.Forms.Panel();
            this._baseGridControlList = new Quest.Toad.SqlServer.Doe.Base.BaseGridControl();
            this._simpleButtonRemove = new global::DevExpress.XtraEditors.SimpleButton();
            this._simpleButtonAdd = new global::DevExpress.XtraEditors.SimpleButton();
			this._labelControlParameter = new global::DevExpress.XtraEditors.LabelControl();
			this._textEditParameter = new global::DevExpress.XtraEditors.TextEdit();
			this._panelProperties.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._baseGridControlList)).BeginInit();
			this._textEditParameter.Properties.BeginInit();
			this.SuspendLayout();
			// 
			// _panelProperties
			// 
			this._panelProperties.Controls.Add(this._baseGridControlList);
			this._panelProperties.Controls.Add(this._simpleButtonRemove);
			this._panelProperties.Controls.Add(this._simpleButtonAdd);
			this._panelProperties.Controls.Add(this._labelControlParameter);
			this._panelProperties.Controls.Add(this._textEditParameter);
			resources.ApplyResources(this._panelProperties, "_panelProperties");
			helpTopicProvider.SetHelpFile( this._panelProperties, "" );
			helpTopicProvider.SetHelpTopic( this._panelProperties, "" );
			this._panelProperties.Name = "_panelProperties";
			// 
			// _baseGridControlList
			// 
			this._baseGridControlList.AllowGroup = global::Quest.Toad.Grid.SettingOverride.False;
			resources.ApplyResources(this._baseGridControlList, "_baseGridControlList");
			this._baseGridControlList.AutoValidate = global::System.Windows.Forms.AutoValidate.Disable;
			this._baseGridControlList.ConfirmationRowDeletion = false;
			this._baseGridControlList.Connection = null;
			helpTopicProvider.SetHelpFile( this._baseGridControlList, "" );
			helpTopicProvider.SetHelpTopic( this._baseGridControlList, "" );
			this._baseGridControlList.Name = "_baseGridControlList";
			this._baseGridControlList.ResetPropertyEditableOnThis = null;
			this._baseGridControlList.ShowContextMenu = false;
			this._baseGridControlList.ShowNavigatorPanelEditButtons = true;
			this._baseGridControlList.UseEmbeddedNavigator = false;
			// 
			// _simpleButtonRemove
			// 
			resources.ApplyResources(this._simpleButtonRemove, "_simpleButtonRemove");
			helpTopicProvider.SetHelpFile( this._simpleButtonRemove, "" );
			helpTopicProvider.SetHelpTopic( this._simpleButtonRemove, "" );
			this._simpleButtonRemove.Name = "_simpleButtonRemove";
			// 
			// _simpleButtonAdd
			// 
			resources.ApplyResources(this._simpleButtonAdd, "_simpleButtonAdd");
			helpTopicProvider.SetHelpFile( this._simpleButtonAdd, "" );
			helpTopicProvider.SetHelpTopic( this._simpleButtonAdd, "" );
			this._simpleButtonAdd.Name = "_simpleButtonAdd";
            // 
            // _labelControlParameter
            //
			helpTopicProvider.SetHelpFile( this._labelControlParameter, "" );
			helpTopicProvider.SetHelpTopic( this._labelControlParameter, "" );
			resources.ApplyResources(this._labelControlParameter, "_labelControlParameter");
			this._labelControlParameter.Name = "_labelControlParameter";
			// 
			// _textEditParameter
			// 
			resources.ApplyResources(this._textEditParameter, "_textEditParameter");
			helpTopicProvider.SetHelpFile( this._textEditParameter, "" );
			helpTopicProvider.SetHelpTopic( this._textEditParameter, "" );
			this._textEditParameter.Name = "_textEditParameter";
			// 
			// StartupParametersControl
			// 
			this.Controls.Add(this._panelProperties);
			helpTopicProvider.SetHelpFile( this, "" );
			helpTopicProvider.SetHelpTopic( this, "" );
			this.MinimumSize = new System.Drawing.Size(498, 435);
			this.Name = "StartupParametersControl";
			resources.ApplyResources(this, "$this");
			this._panelProperties.ResumeLayout(false);
			this._panelProperties.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._baseGridControlList)).EndInit();
			this._textEditParameter.Properties.EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private System.Windows.Forms.Panel _panelProperties;
		private Quest.Toad.SqlServer.Doe.Base.BaseGridControl _baseGridControlList;
		private global::DevExpress.XtraGrid.Views.Grid.GridView _gridViewParameters;
		private global::DevExpress.XtraEditors.TextEdit _textEditParameter;
		private global::DevExpress.XtraEditors.LabelControl _labelControlParameter;
		private global::DevExpress.XtraEditors.SimpleButton _simpleButtonRemove;
		private global::DevExpress.XtraEditors.SimpleButton _simpleButtonAdd;
		private global::DevExpress.XtraGrid.Columns.GridColumn _gcColumnParameterValue;

	}
}
