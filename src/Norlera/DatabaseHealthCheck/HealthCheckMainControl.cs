using System;
using System.Windows.Forms;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Norlera.DatabaseHealthCheck
{
    /// <summary>
    /// The database health check view: the databases dropped on the list on the left are checked,
    /// and the tabs on the right show the details of the focused database. Focusing a checker of a
    /// database opens its tab.
    /// </summary>
    public partial class HealthCheckMainControl : Quest.Toad.Controls.BaseUserControl
    {
        private readonly ShowTrl _trl;

        public HealthCheckMainControl()
        {
            InitializeComponent();

            databaseViewer.FocusedInfoChanged += DatabaseViewerFocusedInfoChanged;
            databaseViewer.FocusedHealthCheckerChanged += DatabaseViewerFocusedHealthCheckerChanged;
        }

        public HealthCheckMainControl(ShowTrl trl)
            : this()
        {
            _trl = trl;
        }

        /// <summary>
        /// Shows the details of the focused database on every tab.
        /// </summary>
        private void DatabaseViewerFocusedInfoChanged(object sender, EventArgs e)
        {
            DatabaseHealthCheckInfo info = databaseViewer.FocusedInfo;
            if (info == null || _trl == null)
            {
                return;
            }

            generalTab.InitControl(_trl, info.DatabaseName);
            lastIndexStatsTab.InitControl(_trl, info.DatabaseName);
            missedIndexesTab.InitControl(_trl, info.DatabaseName);
            implicitConversionsTab.InitControl(_trl, info.DatabaseName);
        }

        /// <summary>
        /// Opens the tab of the focused checker; checkers without a tab of their own leave the
        /// tabs as they are.
        /// </summary>
        private void DatabaseViewerFocusedHealthCheckerChanged(object sender, EventArgs e)
        {
            switch (databaseViewer.FocusedHealthChecker)
            {
                case DatabaseHealthCheckers.Maintenance:
                    tabControl.SelectedTabPage = pageGeneral;
                    break;
                case DatabaseHealthCheckers.LastIndexStats:
                    tabControl.SelectedTabPage = pageLastIndexStats;
                    break;
                case DatabaseHealthCheckers.MissedIndexes:
                    tabControl.SelectedTabPage = pageMissedIndexes;
                    break;
                case DatabaseHealthCheckers.ImplicitConversions:
                    tabControl.SelectedTabPage = pageImplicitConversions;
                    break;
            }
        }
    }
}
