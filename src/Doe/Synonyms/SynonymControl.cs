/*
 * Composes an editor panel for a synonym from a name control and a property grid. The synonym
 * database, schema and name properties read and write straight through to the name control, and
 * SelectedObject feeds the grid. The name control's change event is relayed through the public
 * TextAnyDataChanged delegate, so callers hear of edits without reaching into the child.
 * ActivateControl and focus calls are forwarded to the name control.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer;
using Quest.Toad.SqlServer.Doe.Common.Controls;

namespace Quest.Toad.SqlServer.Doe.Synonyms
{
	public sealed class SynonymControl : BaseContainerControl
	{
		/// <summary>
		/// Required designer variable
		/// </summary>
		private System.ComponentModel.IContainer components;

		private BasePropertyGrid _basePropsGridSynonymProps;
		private ObjectNameControl synNameControl;

		/// <summary>
		/// A public delegate field, not an event, so outside code can assign or invoke it directly,
		/// and a plain assignment replaces every earlier handler.
		/// </summary>
		public EventHandler TextAnyDataChanged;

		protected override void Dispose( bool disposing )
		{
			if( disposing && null != components )
				components.Dispose();
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SynonymControl));
			_basePropsGridSynonymProps = new Quest.Toad.SqlServer.Doe.Base.BasePropertyGrid();
			synNameControl = new Quest.Toad.SqlServer.Doe.Common.Controls.ObjectNameControl();
			this.SuspendLayout();
			// 
			// _basePropsGridSynonymProps
			// 
			this._basePropsGridSynonymProps.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this._basePropsGridSynonymProps, "_basePropsGridSynonymProps");
			helpTopicProvider.SetHelpFile(this._basePropsGridSynonymProps, "");
			helpTopicProvider.SetHelpTopic(this._basePropsGridSynonymProps, "");
			this._basePropsGridSynonymProps.Name = "_basePropsGridSynonymProps";
			this._basePropsGridSynonymProps.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			this._basePropsGridSynonymProps.ToolbarVisible = false;
			// 
			// synNameControl
			// 
			this.synNameControl.Appearance.Options.UseFont = true;
			this.synNameControl.CanGiveFocus = false;
			this.synNameControl.DatabaseName = "";
			resources.ApplyResources(this.synNameControl, "synNameControl");
			this.helpTopicProvider.SetHelpFile(this.synNameControl, "");
			this.helpTopicProvider.SetHelpTopic(this.synNameControl, "");
			this.synNameControl.Name = "synNameControl";
			this.synNameControl.ObjectName = "";
			this.synNameControl.SchemaName = "";
			this.synNameControl.TextAnyDataChanged += new System.EventHandler(this.OnSynonymNameChanged);
			// 
			// _this
			// 
			this.Appearance.Options.UseFont = true;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._basePropsGridSynonymProps);
			this.Controls.Add(this.synNameControl);
			this.helpTopicProvider.SetHelpFile(this, "");
			this.helpTopicProvider.SetHelpTopic(this, "");
			this.Name = "SynonymControl";
			this.ResumeLayout(false);
		}
		#endregion


		public SynonymControl()
		{
			InitializeComponent();
		}



		public string SynonymDatabaseName
		{
			set
			{
				synNameControl.DatabaseName = value;
			}
			get
			{
				return synNameControl.DatabaseName;
			}
		}


		public string SynonymSchemaName
		{
			set
			{
				synNameControl.SchemaName = value;
			}
			get
			{
				return synNameControl.SchemaName;
			}
		}


		public string SynonymName
		{
			set
			{
				synNameControl.ObjectName = value;
			}
			get
			{
				return synNameControl.ObjectName;
			}
		}


		public object SelectedObject
		{
			set
			{
				// Assigns only when the reference differs, so setting the same object again skips
				// the grid's setter.
				if( _basePropsGridSynonymProps.SelectedObject != value )
					_basePropsGridSynonymProps.SelectedObject = value;
			}
			get
			{
				return _basePropsGridSynonymProps.SelectedObject;
			}
		}


		public BasePropertyGrid SynonymPropertyGrid
		{
			get
			{
				return _basePropsGridSynonymProps;
			}
		}


		public ObjectNameControl SynonymNameControl
		{
			get
			{
				return synNameControl;
			}
		}



		public void ActivateControl(Quest.Toad.Trl.ITrl trl)
		{
			synNameControl.ActivateControl(trl);
		}


		public void ActivateControl(string sSynonymDatabaseName,
			string sSynonymSchemaName, string sSynonymName, Quest.Toad.Trl.ITrl itrl, EnumActionType action)
		{
			synNameControl.ActivateControl(sSynonymDatabaseName, sSynonymSchemaName, sSynonymName,
				itrl, action, true);
		}


		public void SelectAndFocusObjectName()
		{
			synNameControl.SelectAndFocusObjectName();
		}


		private void OnSynonymNameChanged(object sender, EventArgs e)
		{
			// Checked for null because no handler need be attached; the name control stays the
			// sender, not this panel.
			if (TextAnyDataChanged != null)
				TextAnyDataChanged(sender, e);
		}
	}

}
