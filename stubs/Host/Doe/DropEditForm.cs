// Stand-in for the host IDE's drop dialog: lists the objects to drop with their drop options, shows what depends on them, and builds the drop script.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Quest.Toad.Doe.Base;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Notification;
using Quest.Toad.Trl;

namespace Quest.Toad.Doe
{
	/// <summary>An object in the drop dialog (an entry of its image list box): the Trl and its drop options.</summary>
	public class DropListItem : DevExpress.XtraEditors.Controls.ImageListBoxItem
	{
		protected ITrl trl;
		protected object options;

		public DropListItem(ITrl trl)
		{
			this.trl = trl;
			ITrlDropOption dropOption = trl as ITrlDropOption;
			options = dropOption == null ? null : dropOption.DropOptions;
			ITrlImages images = trl as ITrlImages;
			ImageIndex = images == null ? -1 : images.ImageIndex;
		}

		public ITrl Trl
		{
			get { return trl; }
		}

		/// <summary>The object's drop options (shown in the dialog's property grid), or null.</summary>
		public object Options
		{
			get { return options; }
		}

		/// <summary>The text shown in the list.</summary>
		public virtual string Description
		{
			get { return trl == null ? string.Empty : trl.Description; }
		}

		public override string ToString()
		{
			return Value != null ? Value.ToString() : Description;
		}
	}

	/// <summary>Shows the objects a drop affects (the objects that use the dropped ones), grouped in categories.</summary>
	public class DropImpactController
	{
		private readonly TreeView _tree = new TreeView();
		private readonly Dictionary<string, TreeNode> _categories = new Dictionary<string, TreeNode>();

		public DropImpactController()
		{
			_tree.Dock = DockStyle.Fill;
			_tree.ImageList = Quest.Toad.Controls.GlobalImageListManager.ImageList;
		}

		/// <summary>The tree that shows the impact.</summary>
		public Control Control
		{
			get { return _tree; }
		}

		/// <summary>Adds the root categories (AddRootCategory).</summary>
		protected virtual void FillRootCategories()
		{
		}

		protected void AddRootCategory(string caption, int imageIndex)
		{
			TreeNode node = new TreeNode(caption, imageIndex, imageIndex);
			_categories[caption] = node;
			_tree.Nodes.Add(node);
		}

		/// <summary>The category of an object that uses a dropped one.</summary>
		protected virtual string GetTrlCategory(ITrl usedByTrl, ITrl trl)
		{
			return null;
		}

		/// <summary>The text of an object in the tree.</summary>
		protected virtual string GetDisplayName(ITrl trl, ITrl rootTrl)
		{
			return trl.Description;
		}

		/// <summary>Fills the tree with the objects that use the given ones.</summary>
		public void Fill(IEnumerable<ITrl> droppedTrls)
		{
			_tree.BeginUpdate();
			try
			{
				_tree.Nodes.Clear();
				_categories.Clear();
				FillRootCategories();
				foreach (ITrl dropped in droppedTrls)
				{
					ITrlDependencies dependencies = dropped as ITrlDependencies;
					if (dependencies == null) continue;
					TrlCollection usedBy = dependencies.GetDependUsedBy();
					if (usedBy == null) continue;
					foreach (ITrl user in usedBy)
					{
						string category = GetTrlCategory(dropped, user);
						TreeNodeCollection target = _tree.Nodes;
						TreeNode categoryNode;
						if (category != null && _categories.TryGetValue(category, out categoryNode)) target = categoryNode.Nodes;
						ITrlImages images = user as ITrlImages;
						int image = images == null ? -1 : images.ImageIndex;
						TreeNode node = new TreeNode(GetDisplayName(user, dropped), image, image);
						node.Tag = user;
						target.Add(node);
					}
				}
				foreach (TreeNode category in _categories.Values)
				{
					if (category.Nodes.Count == 0) _tree.Nodes.Remove(category);
				}
				_tree.ExpandAll();
			}
			finally
			{
				_tree.EndUpdate();
			}
		}
	}

	/// <summary>The drop dialog: the list of objects, the selected object's drop options, and (optionally) the objects the drop affects.</summary>
	public class DropEditForm : BaseDoeForm
	{
		protected DoePageControl doePageControl;
		protected ImageListBoxControl imageListBoxControl;
		protected Label pageLabel;
		protected LivePropertyGrid propertyGrid;
		protected Splitter collapsibleSplitter;
		private DoePageControl _impactPage;
		private DropImpactController _impactController;
		private bool _showDropImpact;

		public DropEditForm()
		{
			doePageControl = new DoePageControl();
			doePageControl.Description = "Drop";
			doePageControl.Name = "doePageControl";
			pageLabel = new Label();
			pageLabel.Dock = DockStyle.Top;
			pageLabel.Height = 32;
			imageListBoxControl = new ImageListBoxControl();
			imageListBoxControl.Dock = DockStyle.Fill;
			imageListBoxControl.ImageList = Quest.Toad.Controls.GlobalImageListManager.ImageList;
			collapsibleSplitter = new Splitter();
			collapsibleSplitter.Dock = DockStyle.Bottom;
			propertyGrid = new LivePropertyGrid();
			propertyGrid.Dock = DockStyle.Bottom;
			propertyGrid.Height = 160;
			propertyGrid.ToolbarVisible = false;
			doePageControl.Controls.Add(imageListBoxControl);
			doePageControl.Controls.Add(collapsibleSplitter);
			doePageControl.Controls.Add(propertyGrid);
			doePageControl.Controls.Add(pageLabel);
			imageListBoxControl.BringToFront();
			imageListBoxControl.SelectedIndexChanged += delegate
			{
				DropListItem item = imageListBoxControl.SelectedItem as DropListItem;
				propertyGrid.SelectedObject = item == null ? null : item.Options;
			};
			Controls.Add(doePageControl);
			Pages.Add(doePageControl);
			Operation = "Drop";
		}

		/// <summary>One drop dialog lists all the objects it is opened on.</summary>
		protected override bool HandleMultipleTrls
		{
			get { return true; }
		}

		/// <summary>Whether a page that shows the objects the drop affects is added.</summary>
		public bool ShowDropImpactCocntrolOnTab
		{
			get { return _showDropImpact; }
			set { _showDropImpact = value; }
		}

		/// <summary>Creates the list entry of a Trl.</summary>
		protected virtual DropListItem CreateDropListItem(ITrl itrl)
		{
			return new DropListItem(itrl);
		}

		/// <summary>Creates the controller of the drop impact page.</summary>
		protected virtual DropImpactController GetDropImpactController()
		{
			return new DropImpactController();
		}

		protected override void Initialize()
		{
			base.Initialize();
			imageListBoxControl.Items.Clear();
			foreach (ITrl trl in Trls)
			{
				if (trl != null && HandleType(trl)) imageListBoxControl.Items.Add(CreateDropListItem(trl));
			}
			if (imageListBoxControl.Items.Count > 0) imageListBoxControl.SelectedIndex = 0;
		}

		protected override void OnLoad(EventArgs e)
		{
			if (_showDropImpact && _impactPage == null)
			{
				_impactController = GetDropImpactController();
				_impactPage = new DoePageControl();
				_impactPage.Description = "Drop Impact";
				_impactPage.Controls.Add(_impactController.Control);
				_impactController.Control.BringToFront(); // laid out last: it fills what the page's header leaves
				Controls.Add(_impactPage);
				Pages.Add(_impactPage);
				List<ITrl> dropped = new List<ITrl>();
				foreach (object item in imageListBoxControl.Items)
				{
					DropListItem dropItem = item as DropListItem;
					if (dropItem != null) dropped.Add(dropItem.Trl);
				}
				_impactController.Fill(dropped);
			}
			base.OnLoad(e);
		}

		/// <summary>Called before an object's drop statement is added.</summary>
		protected virtual void GetScriptObjectScriptBegin(NotificationInfo info, ITrlDrop itrlDrop, int nIndex, bool bAddLine, object objectDropOptions)
		{
			if (bAddLine) info.Statement.AppendLine();
		}

		/// <summary>Called after an object's drop statement was added.</summary>
		protected virtual void GetScriptObjectScriptEnd(NotificationInfo info, ITrlDrop itrlDrop, int nIndex, object objectDropOptions)
		{
		}

		/// <summary>Called after all drop statements were built.</summary>
		protected virtual void OnGetScriptObjectCycleFinished(ScriptInfo scriptInfo, int nOjectsCount)
		{
		}

		/// <summary>The drop statements of the listed objects, with their options.</summary>
		public override ScriptInfo GetScript()
		{
			ScriptInfo scriptInfo = new ScriptInfo();
			int index = 0;
			foreach (object entry in imageListBoxControl.Items)
			{
				DropListItem item = entry as DropListItem;
				ITrlDrop drop = item == null ? null : item.Trl as ITrlDrop;
				if (drop == null) continue;
				NotificationInfo info = new NotificationInfo(ObjectActivity.Dropped, item.Trl);
				GetScriptObjectScriptBegin(info, drop, index, false, item.Options);
				info.Append(drop.GetDropSql(item.Options));
				ITrl[] extra = drop.GetDropExtraTrls(item.Options);
				if (extra != null)
				{
					foreach (ITrl extraTrl in extra) info.ExtraTrls.Add(extraTrl);
				}
				GetScriptObjectScriptEnd(info, drop, index, item.Options);
				scriptInfo.NotificationInfo.Add(info);
				index++;
			}
			OnGetScriptObjectCycleFinished(scriptInfo, index);
			return scriptInfo;
		}
	}
}
