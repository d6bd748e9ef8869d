/*
 * Shows a panel with a text box for a default's value and a check box, exposed as DefaultValue and
 * QI. InitializeComponent builds the layout from resources, and InitializeComponentOwn runs after
 * it and does nothing. When the text box passes validation, the public TextAnyDataChanged handler
 * is raised so the owner can react.
 */
using System;
using System.ComponentModel;
using DevExpress.XtraEditors;
using Quest.Toad.Controls;
using Quest.Toad.SqlServer.Doe.Base;
using BaseControl = Quest.Toad.SqlServer.Doe.Base.BaseControl;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Defaults;
using System.Windows.Forms;

namespace Quest.Toad.SqlServer.Doe.Defaults
{
	public sealed class DefaultPropertiesEditorControl : BaseControl
	{
		private IContainer components;
		private Panel panel1;
		private TextEdit _textEditValue;
		private ToadLabel _labelValue;
		private CheckEdit checkBoxQI;
		public EventHandler TextAnyDataChanged;

		public DefaultPropertiesEditorControl()
		{
			InitializeComponent();
			InitializeComponentOwn();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DefaultPropertiesEditorControl));
			panel1 = new Panel();
			checkBoxQI = new CheckEdit();
			_textEditValue = new TextEdit();
			_labelValue = new ToadLabel();
			panel1.SuspendLayout();
			((ISupportInitialize)(checkBoxQI.Properties)).BeginInit();
			((ISupportInitialize)(_textEditValue.Properties)).BeginInit();
			SuspendLayout();
			// 
			// panel1
			// 
			resources.ApplyResources(panel1, "panel1");
			panel1.Controls.Add(checkBoxQI);
			panel1.Controls.Add(_textEditValue);
			panel1.Controls.Add(_labelValue);
			helpTopicProvider.SetHelpFile(panel1, "");
			helpTopicProvider.SetHelpTopic(panel1, "");
			panel1.Name = "panel1";
			toolTip.SetSuperTip(panel1, null);
			// 
			// checkBoxQI
			// 
			resources.ApplyResources(checkBoxQI, "checkBoxQI");
			helpTopicProvider.SetHelpFile(checkBoxQI, "");
			helpTopicProvider.SetHelpTopic(checkBoxQI, "");
			checkBoxQI.Name = "checkBoxQI";
			checkBoxQI.Properties.Caption = resources.GetString("checkBoxQI.Properties.Caption");
			// 
			// _textEditValue
			// 
			resources.ApplyResources(_textEditValue, "_textEditValue");
			helpTopicProvider.SetHelpFile(_textEditValue, "");
			helpTopicProvider.SetHelpTopic(_textEditValue, "");
			_textEditValue.Name = "_textEditValue";
			_textEditValue.Properties.AutoHeight = (bool)resources.GetObject("_textEditValue.Properties.AutoHeight");
			_textEditValue.Validated += new EventHandler(textEditName_Validated);
			// 
			// _labelValue
			// 
			resources.ApplyResources(_labelValue, "_labelValue");
			helpTopicProvider.SetHelpFile(_labelValue, "");
			helpTopicProvider.SetHelpTopic(_labelValue, "");
			_labelValue.Name = "_labelValue";
			toolTip.SetSuperTip(_labelValue, null);
			// 
			// DefaultPropertiesEditorControl
			// 
			Controls.Add(panel1);
			helpTopicProvider.SetHelpFile(this, "");
			helpTopicProvider.SetHelpTopic(this, "");
			Name = "DefaultPropertiesEditorControl";
			resources.ApplyResources(this, "$this");
			toolTip.SetSuperTip(this, null);
			panel1.ResumeLayout(false);
			panel1.PerformLayout();
			((ISupportInitialize)(checkBoxQI.Properties)).EndInit();
			((ISupportInitialize)(_textEditValue.Properties)).EndInit();
			ResumeLayout(false);
		}

		private void InitializeComponentOwn()
		{
			// empty
		}

		public string DefaultValue
		{
			get { return _textEditValue.Text; }
			// The text is assigned only when it differs from the current text.
			set { if (_textEditValue.Text != value) { _textEditValue.Text = value; } }
		}
		
		public bool QI
		{
			get { return checkBoxQI.Checked; }
			set { checkBoxQI.Checked = value; }
		}
		
		[Browsable(false)]
		internal Control DefaultValueControl
		{
			get { return _textEditValue; }
		}

		/// <summary>
		/// This runs on Validated, which comes after validation when focus leaves the box rather
		/// than on each keystroke. It forwards the text box as sender, and does nothing when no
		/// handler is attached.
		/// </summary>
		private void textEditName_Validated(object sender, EventArgs e)
		{
			if (TextAnyDataChanged != null)
			{
				TextAnyDataChanged(sender, e);
			}
		}
	}
}
