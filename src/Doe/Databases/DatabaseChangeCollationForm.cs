/*
 * An object-editor form for changing a database's collation. Initialize fills the header with the
 * read-only database name taken from the parser schema, builds a DatabaseCollationClass from the
 * current Trl, and shows it in the property grid for editing. GetScript later asks that same
 * object for its script and wraps it in a Modify notification. The form handles only database Trls
 * on its own connection, and a refresh also clears that Trl's cache.
 */
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Quest.Toad.Doe;
using Quest.Toad.Doe.Base;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl;

namespace Quest.Toad.SqlServer.Doe.Databases
{
    public partial class DatabaseChangeCollationForm : SqlServerDoeForm 
    {
        Control _databaseNameErrorControl;
        private DatabaseCollationClass _databaseCollationClass;

        /// <summary>
        /// Creates an instance of DatabaseChangeCollationForm form
        /// </summary>
        public DatabaseChangeCollationForm()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            base.Initialize();

            headerControl.Add(Util.Global.GetString(typeof(DatabaseChangeCollationForm), "Database:"), databaseName,
                out _databaseNameErrorControl);

            DatabaseObject = Trl.Parser.Schema;
            DatabaseType = Util.Global.GetString(typeof(DatabaseChangeCollationForm), "Database Collation");
            databaseName.Text = Trl.Parser.Schema;
            databaseName.Enabled = false;

            // GetScript reads this object, so it needs Initialize to have run first; before that
            // the field is null.
            _databaseCollationClass = new DatabaseCollationClass(Trl);

            lpg.SelectedObject = _databaseCollationClass;
        }

        protected override bool HandleType(ITrl trl)
        {
                // Returns true only when all three conditions hold, so a Trl from another
                // connection or of another kind is rejected.
                return (trl != null && trl.Connection == Connection && (trl is DatabaseTrl));
        }

        protected override void RefreshButtonExecute()
        {
            base.RefreshButtonExecute();
            
            var tr = Trl as DatabaseTrl;
            if (tr != null)
            {
                tr.InvalidateCache();
            }
        }

        public override ScriptInfo GetScript()
        {
            ScriptInfo scriptInfo = new ScriptInfo();

            var notificationInfo = new NotificationInfo(ObjectActivity.Modify, Trl);

            notificationInfo.Append(_databaseCollationClass.GetScript());

            scriptInfo.NotificationInfo.Add(notificationInfo);
            return scriptInfo;
        }
    }
}
