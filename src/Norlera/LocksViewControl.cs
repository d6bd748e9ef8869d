using System.Data;
using System.Windows.Forms;
using Quest.Toad.Norlera;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Norlera
{
    /// <summary>
    /// Grid view of the server's current locks. The locks are read on a connection of the view's
    /// own, outside the user's session, so refreshing doesn't disturb the session; the connection
    /// is given back when the view is disposed.
    /// </summary>
    public sealed partial class LocksViewControl : BaseGridViewControl
    {
        private IDbConnection _idbConnection;

        public LocksViewControl(ITrl trl, CreateTrlCallback createTrlCallback)
            : base(createTrlCallback)
        {
            InitializeComponent();
        }

        /// <summary>
        /// The connection the locks are read on.
        /// </summary>
        internal IDbConnection DbConnection
        {
            get { return _idbConnection; }
            set { _idbConnection = value; }
        }

        /// <summary>
        /// An existing locks view is reused as it is, with its connection; the trl is used only
        /// when a new view is built.
        /// </summary>
        public static LocksViewControl CheckControl(ITrl trl, Control oldControl, CreateTrlCallback createTrlCallback)
        {
            LocksViewControl control = oldControl as LocksViewControl;
            if (control == null)
            {
                control = new LocksViewControl(trl, createTrlCallback);
            }
            return control;
        }

        /// <summary>
        /// The view's connection is handed back after the view is gone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Quest.Toad.Db.Connection connection = null;
            IDbConnection idbConnection = null;
            if (disposing)
            {
                connection = Connection as Quest.Toad.Db.Connection;
                idbConnection = _idbConnection;
                _idbConnection = null;

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);

            if (connection != null && idbConnection != null)
            {
                connection.ReleaseConnectionAsync(idbConnection);
            }
        }
    }
}
