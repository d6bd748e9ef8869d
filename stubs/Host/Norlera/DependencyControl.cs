// Stand-in for the host IDE's dependency view: what an object uses and what uses it, as two branches of a tree.
using System.Windows.Forms;
using Quest.Toad.Trl;

namespace Quest.Toad.Norlera
{
	/// <summary>A tree with a branch of the objects a dependency Trl uses and a branch of the objects that use it.</summary>
	public class DependencyControl : UserControl
	{
		private readonly TreeView _tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
		private ITrlDependencies _trl;
		private string _usesNodeName = "Uses";
		private string _usedByNodeName = "Used By";

		public DependencyControl()
		{
			Controls.Add(_tree);
		}

		/// <summary>The caption of the branch of objects used.</summary>
		public string UsesNodeName
		{
			get { return _usesNodeName; }
			set { _usesNodeName = value; Fill(); }
		}

		/// <summary>The caption of the branch of objects that use it.</summary>
		public string UsedByNodeName
		{
			get { return _usedByNodeName; }
			set { _usedByNodeName = value; Fill(); }
		}

		/// <summary>The dependency Trl shown; setting it reads its dependencies.</summary>
		public ITrlDependencies Trl
		{
			get { return _trl; }
			set { _trl = value; Fill(); }
		}

		private void Fill()
		{
			_tree.BeginUpdate();
			try
			{
				_tree.Nodes.Clear();
				if (_trl == null) return;
				AddBranch(_usesNodeName, _trl.GetDependUses());
				AddBranch(_usedByNodeName, _trl.GetDependUsedBy());
				_tree.ExpandAll();
			}
			finally
			{
				_tree.EndUpdate();
			}
		}

		private void AddBranch(string caption, TrlCollection trls)
		{
			TreeNode branch = _tree.Nodes.Add(Quest.Toad.Util.Global.GetString(typeof(DependencyControl), caption ?? string.Empty));
			if (trls == null) return;
			foreach (ITrl trl in trls)
			{
				if (trl != null) branch.Nodes.Add(new TreeNode(trl.Name) { Tag = trl });
			}
		}
	}
}
