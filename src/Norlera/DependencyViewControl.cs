using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera
{
    /// <summary>
    /// Shows the dependencies of an object: the objects it uses and the objects that use it. The
    /// lists are read in the background whenever the shown object changes.
    /// </summary>
    public partial class DependencyViewControl : BaseNorleraUserControl
    {
        private SynchronizationContext _context;
        /// <summary>
        /// Counts the loads, so the result of a load for an earlier object is dropped.
        /// </summary>
        private int _loadNumber;

        public DependencyViewControl()
        {
            InitializeComponent();
            treeUses.ImageList = Global.ImageList;
            treeUsedBy.ImageList = Global.ImageList;
            _usesCaption = labelUses.Text;
            _usedByCaption = labelUsedBy.Text;
        }

        private readonly string _usesCaption, _usedByCaption;

        /// <summary>The caption over the objects the shown object uses (a server role's members); showing a Trl gives the default again.</summary>
        public string UsesNodeName
        {
            get { return labelUses.Text; }
            set { labelUses.Text = value; }
        }

        /// <summary>The caption over the objects that use the shown object (the roles a server role is a member of).</summary>
        public string UsedByNodeName
        {
            get { return labelUsedBy.Text; }
            set { labelUsedBy.Text = value; }
        }

        /// <summary>
        /// The dependency node shown; setting it reads its dependencies.
        /// </summary>
        public override ITrl Trl
        {
            get { return base.Trl; }
            set
            {
                base.Trl = value;
                labelUses.Text = _usesCaption;
                labelUsedBy.Text = _usedByCaption;
                LoadDependencies(value as ITrlDependencies);
            }
        }

        private void LoadDependencies(ITrlDependencies dependencies)
        {
            _context = SynchronizationContext.Current ?? new SynchronizationContext();
            int loadNumber = ++_loadNumber;

            treeUses.Nodes.Clear();
            treeUsedBy.Nodes.Clear();
            if (dependencies == null)
            {
                return;
            }

            string loading = Global.GetString(typeof(DependencyViewControl), "Loading...");
            treeUses.Nodes.Add(loading);
            treeUsedBy.Nodes.Add(loading);

            ThreadPool.QueueUserWorkItem(state =>
            {
                TrlCollection uses = null;
                TrlCollection usedBy = null;
                Exception error = null;
                try
                {
                    uses = dependencies.GetDependUses();
                    usedBy = dependencies.GetDependUsedBy();
                }
                catch (Exception ex)
                {
                    error = ex;
                }

                _context.Post(s =>
                {
                    if (IsDisposed || loadNumber != _loadNumber)
                    {
                        return;
                    }
                    if (error == null)
                    {
                        // Filling reads each object's icon, which can query the server (a member's login) and fail too.
                        try
                        {
                            Fill(treeUses, uses);
                            Fill(treeUsedBy, usedBy);
                            return;
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                        }
                    }
                    ShowError(treeUses, error);
                    ShowError(treeUsedBy, error);
                }, null);
            });
        }

        private static void Fill(TreeView tree, TrlCollection trls)
        {
            tree.BeginUpdate();
            try
            {
                tree.Nodes.Clear();
                if (trls == null)
                {
                    return;
                }
                foreach (ITrl trl in (IEnumerable<ITrl>)trls)
                {
                    ITrlImages images = trl as ITrlImages;
                    int imageIndex = images != null ? images.ImageIndex : -1;
                    TreeNode node = new TreeNode(trl.Name, imageIndex, imageIndex);
                    node.Tag = trl;
                    tree.Nodes.Add(node);
                }
                if (tree.Nodes.Count == 0)
                {
                    tree.Nodes.Add(Global.GetString(typeof(DependencyViewControl), "(none)"));
                }
            }
            finally
            {
                tree.EndUpdate();
            }
        }

        private static void ShowError(TreeView tree, Exception error)
        {
            tree.Nodes.Clear();
            tree.Nodes.Add(error.Message);
        }
    }
}
