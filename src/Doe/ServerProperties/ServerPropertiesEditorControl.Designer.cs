#pragma warning disable 1591

namespace Quest.Toad.SqlServer.Doe.ServerProperties
{
	public sealed partial class ServerPropertiesEditorControl 
	{
		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerPropertiesEditorControl));
            this._panelProperties = new System.Windows.Forms.Panel();
            this._labelControlProductFullName = new DevExpress.XtraEditors.LabelControl();
            this._basePropertyGridProperties = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
            this._panelProperties.SuspendLayout();
            this.SuspendLayout();
            // 
            // _panelProperties
            // 
            resources.ApplyResources(this._panelProperties, "_panelProperties");
            this._panelProperties.Controls.Add(this._labelControlProductFullName);
            this._panelProperties.Controls.Add(this._basePropertyGridProperties);
            this.helpTopicProvider.SetHelpFile(this._panelProperties, "");
            this.helpTopicProvider.SetHelpTopic(this._panelProperties, "");
            this._panelProperties.Name = "_panelProperties";
            this.toolTip.SetSuperTip(this._panelProperties, null);
            // 
            // _labelControlProductFullName
            // 
            resources.ApplyResources(this._labelControlProductFullName, "_labelControlProductFullName");
            this._labelControlProductFullName.Appearance.Options.UseTextOptions = true;
            this._labelControlProductFullName.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this._labelControlProductFullName.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.helpTopicProvider.SetHelpFile(this._labelControlProductFullName, "");
            this.helpTopicProvider.SetHelpTopic(this._labelControlProductFullName, "");
            this._labelControlProductFullName.Name = "_labelControlProductFullName";
            // 
            // _basePropertyGridProperties
            // 
            resources.ApplyResources(this._basePropertyGridProperties, "_basePropertyGridProperties");
            this.helpTopicProvider.SetHelpFile(this._basePropertyGridProperties, "");
            this.helpTopicProvider.SetHelpTopic(this._basePropertyGridProperties, "");
            this._basePropertyGridProperties.Name = "_basePropertyGridProperties";
            this._basePropertyGridProperties.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.toolTip.SetSuperTip(this._basePropertyGridProperties, null);
            this._basePropertyGridProperties.ToolbarVisible = false;
            // 
            // ServerPropertiesEditorControl
            // 
            this.Controls.Add(this._panelProperties);
            this.helpTopicProvider.SetHelpFile(this, "");
            this.helpTopicProvider.SetHelpTopic(this, "");
            this.MinimumSize = new System.Drawing.Size(498, 435);
            this.Name = "ServerPropertiesEditorControl";
            resources.ApplyResources(this, "$this");
            this.toolTip.SetSuperTip(this, null);
            this._panelProperties.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Private Fields

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Panel _panelProperties;
		private Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid _basePropertyGridProperties;
		private DevExpress.XtraEditors.LabelControl _labelControlProductFullName;

		#endregion

		#region Public Properties

		[System.ComponentModel.Browsable(false)]
		public object SelectedObject
		{
			get
			{
				return _basePropertyGridProperties.SelectedObject;
			}
			set
			{
				if (_basePropertyGridProperties.SelectedObject != value)
				{
					_basePropertyGridProperties.SelectedObject = value;
				}
			}
		}

		public string ServerFullDescription
		{
			get
			{
				return _labelControlProductFullName.Text;
			}
			set
			{
				if (_labelControlProductFullName.Text != value)
				{
					_labelControlProductFullName.Text = value;
				}
			}
		}
		#endregion
	}
}

#pragma warning restore 1591
