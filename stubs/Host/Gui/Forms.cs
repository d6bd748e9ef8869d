// Stand-in for the host IDE's base forms and the editable contract of its dialogs and property objects.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Quest.Toad.Controls;

namespace Quest.Toad.Gui
{
	/// <summary>Something whose content the user may or may not edit.</summary>
	public interface IEditable
	{
		bool Editable { get; set; }
	}

	/// <summary>The host's base form: a WinForms form with the host's help, image and tool-tip providers.</summary>
	public class BaseForm : Form, ISupportInitialize
	{
		protected IContainer components;
		protected HelpTopicProvider helpTopicProvider;
		protected GlobalImageListManager globalImageListManager;
		protected ToadToolTipController toolTip;
		private readonly DevExpress.Utils.AppearanceObject _appearance = new DevExpress.Utils.AppearanceObject();
		private bool _useDefaultIcon = true;

		/// <summary>The form's colours and font.</summary>
		public DevExpress.Utils.AppearanceObject Appearance
		{
			get { return _appearance; }
		}

		/// <summary>Whether the form shows the application's icon (false once an icon is set).</summary>
		[DefaultValue(true)]
		public bool UseDefaultIcon
		{
			get { return _useDefaultIcon; }
			set
			{
				_useDefaultIcon = value;
				ShowIcon = true;
			}
		}

		public BaseForm()
		{
			components = new Container();
			helpTopicProvider = new HelpTopicProvider(components);
			globalImageListManager = new GlobalImageListManager(components);
			toolTip = new ToadToolTipController(components);
		}

		/// <summary>Starts designer initialization: layout waits until EndInit.</summary>
		public virtual void BeginInit()
		{
			SuspendLayout();
		}

		/// <summary>Ends designer initialization and lays the form out.</summary>
		public virtual void EndInit()
		{
			ResumeLayout(true);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>The host's base dialog: a fixed-border form that opens centred on its owner.</summary>
	public class BaseDialogForm : BaseForm
	{
		public BaseDialogForm()
		{
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			MinimizeBox = false;
			KeyPreview = true;
		}
	}

	/// <summary>The host's base modal dialog.</summary>
	public class BaseModalForm : BaseDialogForm
	{
		public BaseModalForm()
		{
			MaximizeBox = false;
		}
	}
}
