// Stand-in for the host IDE's tree list: the tree grid with the host's help file and topic.
using System.ComponentModel;
using DevExpress.XtraTreeList;

namespace Quest.Toad.TreeList
{
	/// <summary>The host's tree list control.</summary>
	public class ToadTreeList : DevExpress.XtraTreeList.TreeList
	{
		private readonly TreeListPrintOptions _optionsPrint = new TreeListPrintOptions();
		private DevExpress.XtraBars.PopupMenu _customPopupMenu;

		/// <summary>Shows the tree down to its root-level nodes: every branch collapsed, its children read when it is first expanded.</summary>
		public void ExpandToRoot()
		{
			CollapseAll();
		}

		/// <summary>The image list of the nodes' images.</summary>
		public new System.Windows.Forms.ImageList SelectImageList
		{
			get { return base.SelectImageList as System.Windows.Forms.ImageList; }
			set { base.SelectImageList = value; }
		}

		/// <summary>The menu shown on right click.</summary>
		[DefaultValue(null)]
		public DevExpress.XtraBars.PopupMenu CustomPopupMenu
		{
			get { return _customPopupMenu; }
			set { _customPopupMenu = value; }
		}

		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button == System.Windows.Forms.MouseButtons.Right && _customPopupMenu != null)
			{
				_customPopupMenu.ShowPopup(System.Windows.Forms.Control.MousePosition);
			}
		}

		/// <summary>The height of a row.</summary>
		public int RowHeight { get; set; }

		/// <summary>The indent of each tree level.</summary>
		public int TreeLevelWidth { get; set; }

		/// <summary>Print settings.</summary>
		public TreeListPrintOptions OptionsPrint
		{
			get { return _optionsPrint; }
		}

		/// <summary>The help file shown on F1.</summary>
		[DefaultValue(null)]
		public string HelpFile { get; set; }

		/// <summary>The help topic shown on F1.</summary>
		[DefaultValue(null)]
		public string HelpTopic { get; set; }

		protected override void OnHelpRequested(System.Windows.Forms.HelpEventArgs hevent)
		{
			if (!string.IsNullOrEmpty(HelpFile))
			{
				if (string.IsNullOrEmpty(HelpTopic))
					System.Windows.Forms.Help.ShowHelp(this, HelpFile);
				else
					System.Windows.Forms.Help.ShowHelp(this, HelpFile, System.Windows.Forms.HelpNavigator.Topic, HelpTopic);
				hevent.Handled = true;
				return;
			}
			base.OnHelpRequested(hevent);
		}
	}

	/// <summary>Print settings of a tree list.</summary>
	public class TreeListPrintOptions
	{
		public bool UsePrintStyles { get; set; }
	}
}
