using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using Quest.Toad.Grid;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Trl.Availability;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Norlera.Availability
{
    /// <summary>
    /// The availability view of a server: the browser of its availability groups on the left and,
    /// on the right, a page per group with its state, replicas and databases. The pages are built
    /// again whenever the shown node is updated.
    /// </summary>
    public sealed partial class AvailabilityMonitor : NorleraUserControl
    {
        /// <summary>
        /// A group with its replicas and the replica on the connected instance.
        /// </summary>
        private sealed class GroupData
        {
            public AvailabilityGroupTrl Group;
            public AvailabilityReplicaListTrl Replicas;
            public AvailabilityReplicaTrl LocalReplica;
        }

        private SynchronizationContext _context;
        /// <summary>
        /// Counts the loads, so a late result of an earlier load is dropped.
        /// </summary>
        private int _loadNumber;

        public AvailabilityMonitor()
        {
            InitializeComponent();
        }

        public override ITrl Trl
        {
            get { return base.Trl; }
            set
            {
                availabilityBrowser.Trl = value;
                base.Trl = value;
            }
        }

        protected override void TrlUpdated(object sender, EventArgs eventArgs)
        {
            ITrl trl = Trl;
            if (trl == null || trl.Connection == null)
            {
                return;
            }

            _context = SynchronizationContext.Current ?? new SynchronizationContext();
            int loadNumber = ++_loadNumber;
            Quest.Toad.Db.IConnection connection = trl.Connection;

            labelState.Text = Global.GetString(typeof(AvailabilityMonitor), "Loading...");
            labelState.Visible = true;

            ThreadPool.QueueUserWorkItem(state =>
            {
                List<GroupData> groups = null;
                Exception error = null;
                try
                {
                    groups = ReadGroups(connection);
                }
                catch (Exception ex)
                {
                    error = ex;
                }

                _context.Post(s =>
                {
                    if (IsDisposed || Disposing || loadNumber != _loadNumber)
                    {
                        return;
                    }
                    if (error != null)
                    {
                        labelState.Text = error.Message;
                        return;
                    }
                    ShowGroups(groups);
                }, null);
            });
        }

        private static List<GroupData> ReadGroups(Quest.Toad.Db.IConnection connection)
        {
            List<GroupData> groups = new List<GroupData>();
            foreach (ITrl trl in AvailabilityGroupListTrl.GetTrl(connection).GetTrls())
            {
                AvailabilityGroupTrl group = trl as AvailabilityGroupTrl;
                if (group == null)
                {
                    continue;
                }

                GroupData data = new GroupData();
                data.Group = group;
                // The group's id is the schema part of its locator.
                data.Replicas = AvailabilityReplicaListTrl.GetTrl(connection, Guid.Parse(group.Parser.Schema));
                List<AvailabilityReplicaTrl> replicas = data.Replicas.GetTrls().OfType<AvailabilityReplicaTrl>().ToList();
                // Without a replica on this instance the first replica stands for it.
                data.LocalReplica = replicas.FirstOrDefault(replica => replica.IsLocal) ?? replicas.FirstOrDefault();
                groups.Add(data);
            }
            return groups;
        }

        private void ShowGroups(List<GroupData> groups)
        {
            panelGroups.SuspendLayout();
            try
            {
                foreach (Control control in panelGroups.Controls.OfType<AvailibilityGroupPage>().ToArray())
                {
                    panelGroups.Controls.Remove(control);
                    control.Dispose();
                }

                // Docked to the top in reverse, so the first group ends up on top.
                for (int i = groups.Count - 1; i >= 0; i--)
                {
                    GroupData data = groups[i];
                    if (data.LocalReplica == null)
                    {
                        continue;
                    }
                    AvailibilityGroupPage page = new AvailibilityGroupPage();
                    page.Dock = DockStyle.Top;
                    page.RepositoryGenerator = new RepositoryGenerator(page); // the editors of the database rows
                    page.InitExternal(CreateReplicaStateEditor());
                    page.UpdateHeaderData(data.Group, data.LocalReplica);
                    page.UpdateData(data.Replicas);
                    panelGroups.Controls.Add(page);
                }
            }
            finally
            {
                panelGroups.ResumeLayout();
            }

            labelState.Visible = groups.Count == 0;
            labelState.Text = groups.Count == 0 ? Global.GetString(typeof(AvailabilityMonitor), "There are no availability groups.") : string.Empty;
        }

        /// <summary>
        /// The editor that shows a replica's synchronization state with its image.
        /// </summary>
        private static RepositoryItemImageComboBox CreateReplicaStateEditor()
        {
            RepositoryItemImageComboBox editor = new RepositoryItemImageComboBox();
            editor.BeginInit();
            editor.SmallImages = Global.ImageList;
            editor.Items.AddRange(RepositoryGenerator.GenerateImageItemsForEnum(typeof(EnumAvailabilityHealthState), true));
            editor.EndInit();
            return editor;
        }
    }
}
