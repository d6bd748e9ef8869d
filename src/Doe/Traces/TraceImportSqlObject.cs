/*
 * Builds the script that imports a SQL Profiler trace file into a database table, and keeps the
 * trace-import properties the script is built from. Loading starts in StartLoadTrls, which creates
 * the properties if needed; then the Traces trl is fetched and OnPropertiesLoaded fills in the
 * trace file name and the collation comparison style. The static loaders fill the server,
 * database, schema and table pick lists, and OnPropertiesUpdated watches later edits and resets
 * dependent values. GetScript turns the final properties into either an INSERT INTO an existing
 * table or a SELECT INTO a new one, reading from fn_trace_gettable.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using Microsoft.Build.Utilities;
using Quest.Toad.ConnectionManager;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Processes;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Trl.LinkedServers;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Traces;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Doe.Traces
{
   /// <summary>
   /// Class of SQL object script builder for trace import
   /// </summary>
   public sealed class TraceImportSqlObject : BaseSqlObjectScripts<TraceImportProperties>, IToadObjectTyped
   {
        /// <summary>
        /// Starting capacity for the StringBuilder that collects the column list in GetScript.
        /// </summary>
        public static readonly int InitialScriptLength = ScriptUtils.DefaultObjectScriptLength;

        /// <summary>
        /// Denotes data that need to be loaded from database.
        /// in addition to standard Original and Modified usefull data only
        /// </summary>
        [Flags]
        public enum EnumTrls
        {
            /// <summary>
            /// Nothing to load
            /// </summary>
            None = 0,

            /// <summary>
            /// Traces collection
            /// </summary>
            Traces = 0x0001
        }

        /// <summary>
        /// Identifier of the DependencyProperty of TableColumns
        /// </summary>
        public static readonly System.Windows.DependencyProperty TableColumnsProperty = System.Windows.DependencyProperty.Register("TableColumns", typeof(System.Collections.Generic.IEnumerable<string>), typeof(TraceImportSqlObject));

        /// <summary>
        /// Identifier of the DependencyProperty of TraceTableColumns
        /// </summary>
        public static readonly System.Windows.DependencyProperty TraceTableColumnsProperty = System.Windows.DependencyProperty.Register("TraceTableColumns", typeof(System.Collections.Generic.IEnumerable<string>), typeof(TraceImportSqlObject));

        /// <summary>
        /// Identifier of the DependencyProperty of TableCollationComparisonStyle
        /// </summary>
        public static readonly System.Windows.DependencyProperty TableCollationComparisonStyleProperty = System.Windows.DependencyProperty.Register("TableCollationComparisonStyle", typeof(EnumCollationComparisonStyle), typeof(TraceImportSqlObject), new System.Windows.PropertyMetadata(EnumCollationComparisonStyle.None));

        /// <summary>
        /// Identifier of the DependencyProperty of ProfilerRunner
        /// </summary>
        public static readonly System.Windows.DependencyProperty ProfilerRunnerProperty = System.Windows.DependencyProperty.Register("ProfilerRunner", typeof(SSSqlProfilerRunner), typeof(TraceImportSqlObject));


        /// <summary>
        /// Last table, schema, database and server names seen by OnPropertiesUpdated, kept so it
        /// can react only when one of them really changes.
        /// </summary>
        private string _sTraceTableName;
        private string _sTraceTableSchemaName;
        private string _sTraceTableDatabaseName;
        private string _sTraceTableServerName;

        public TraceImportSqlObject(string sLocation, EnumActionType actionType) : this(sLocation, actionType, null, false)
        {
        }

        /// <summary>
        /// Last seen UseSqlProfiler value; null until the first properties event, so that first
        /// event always runs the SQL Profiler server setup.
        /// </summary>
        private bool? _bnUseSqlProfiler = null;

        public TraceImportSqlObject(string sLocation, EnumActionType actionType, IConnection iconnection, bool bBackground) : base(typeof(TraceImportLoadActivity), sLocation, actionType, iconnection, bBackground)
        {
        }

        #region Interface IToadObjectTyped

        /// <summary>
        /// The Toad RDBMS object type of this object
        /// </summary>
        public ToadObjectType ObjectType
        {
            get { return ToadObjectType.TraceImport; }
        }

        #endregion

        /// <summary>
        /// Columns of the table under process
        /// </summary>
        public IEnumerable<string> TableColumns
        {
            get { return (IEnumerable<string>)GetValue(TableColumnsProperty); }
            private set { SetValue(TableColumnsProperty, value); }
        }

        /// <summary>
        /// Columns of the SQL Profiler trace table under process
        /// </summary>
        public IEnumerable<string> TraceTableColumns
        {
            get { return (IEnumerable<string>)GetValue(TraceTableColumnsProperty); }
            private set { SetValue(TraceTableColumnsProperty, value); }
        }

        /// <summary>
        /// Comparison style of the table database collation
        /// </summary>
        public EnumCollationComparisonStyle TableCollationComparisonStyle
        {
            get { return (EnumCollationComparisonStyle)GetValue(TableCollationComparisonStyleProperty); }
            private set { SetValue(TableCollationComparisonStyleProperty, value); }
        }

        /// <summary>
        /// The runner used for script execution in this object
        /// </summary>
        public SSSqlProfilerRunner ProfilerRunner
        {
            get { return (SSSqlProfilerRunner)GetValue(ProfilerRunnerProperty); }
            set { SetValue(ProfilerRunnerProperty, value); }
        }

        /// <summary>
        /// <see cref="BaseSqlObject{TProperties}.DefineTrlsToLoad"/> for details.
        /// </summary>
        /// <param name="enumStates"></param>
        /// <param name="iconnection"></param>
        /// <returns></returns>
        protected override Enum DefineTrlsToLoad(EnumStates enumStates, IConnection iconnection)
        {
            // Any non-zero state asks for the trace list; a zero state loads nothing extra.
            var enumTrlsToLoad = EnumTrls.None;
            if (enumStates != 0)
            {
                enumTrlsToLoad |= EnumTrls.Traces;
            }
            return enumTrlsToLoad;
        }

        /// <summary>
        /// <see cref="BaseSqlObject{TProperties}.Initialize"/> for details.
        /// </summary>
        /// <param name="iconnection"></param>
        /// <param name="enumStatesToLoad"></param>
        /// <param name="bBackground"></param>
        /// <returns></returns>
        protected override Enum Initialize(IConnection iconnection, EnumStates enumStatesToLoad, bool bBackground)
        {
            var enumTrlsLoading = base.Initialize(iconnection, enumStatesToLoad, bBackground);
            // Properties are built only with a connection, because
            // InitializeProperties reads the connection's scheme.
            if (iconnection != null)
            {
                // Without a connection the properties stay unset, and StartLoadTrls creates them
                // later when it gets a connection.
                InitializeProperties(iconnection);
            }
            return enumTrlsLoading;
        }

        /// <summary>
        /// <see cref="BaseSqlObject{TProperties}.Initialize"/> for details.
        /// </summary>
        protected override void OnInitializationEnd()
        { }

        /// <summary>
        /// Set already created TraceImportProperties object as the Properties value, attach object to event for property changes,
        /// set IsModified value to false.
        /// </summary>
        /// <param name="iconnection"></param>
        private void InitializeProperties(IConnection iconnection)
        {
            // The properties wrap the trl that the connection's scheme builds for BaseLocation, so
            // property values come from that location on that connection.
            PropertiesTarget = new TraceImportProperties(iconnection.Scheme.ImplementTrl(BaseLocation, iconnection));
            PropertiesTarget.SSPlatforms = new SSSqlPlatforms(iconnection);
            var loc = new TrlParser(BaseLocation);
            // The Schema part of the parsed location becomes the object id; OnPropertiesLoaded
            // later looks the trace up by the ObjectName of this id.
            var objectId = new DBObjectIDStruct(loc.Schema, ToadObjectType.TraceImport);
            PropertiesTarget.ObjectId = objectId;
            PropertiesTarget.ActionType = this.ActionType;
            // From here on, every property edit runs OnPropertiesUpdated. StartLoadTrls only calls
            // this method while PropertiesTarget is null, so its path adds the handler once.
            PropertiesTarget.PropertiesUpdated += this.OnPropertiesUpdated;

            // Only the bit under mask 1 of States is cleared; every other state bit keeps its
            // value.
            var bituVector = new BitVector32((int)States);
            bituVector[1] = false;
            States = (EnumStates) bituVector.Data;
        }

        #region Trl Load Methods

        /// <summary>
        /// <see cref="BaseSqlObject{TProperties}.GetTrl"/> for details.
        /// </summary>
        /// <param name="enumTrls"></param>
        /// <param name="iconnection"></param>
        /// <returns></returns>
        protected override BaseSqlTrl GetTrl(Enum enumTrls, IConnection iconnection)
        {
            BaseSqlTrl baseSqlTrl = null;
            // After disposal no trl is returned, and the base class gets null.
            if (IsDisposed)
                return baseSqlTrl;

            var enumTrlsReal = (EnumTrls)enumTrls;

            // Only the single Traces flag maps to a trl. None, or any other value, leaves the
            // result null.
            switch (enumTrlsReal)
            {
                case EnumTrls.Traces:
                    baseSqlTrl = TraceListTrl.GetTrl(iconnection);
                    break;
            }
            return baseSqlTrl;
        }

        /// <summary>
        /// <see cref="BaseSqlObject{TProperties}.LoadTrl"/> for details.
        /// </summary>
        /// <param name="enumTrls"></param>
        /// <param name="baseSqlTrl"></param>
        protected override void LoadTrl(Enum enumTrls, BaseSqlTrl baseSqlTrl)
        {
            if (IsDisposed)
                return;

            var enumTrlsReal = (EnumTrls)enumTrls;
            switch (enumTrlsReal)
            {
                case EnumTrls.Traces:
                    // The base class passes the trl that GetTrl returned for this same flag, so
                    // for Traces it is always a TraceListTrl.
                    OnPropertiesLoaded((TraceListTrl)baseSqlTrl);
                    break;
            }
        }

        #endregion Trl Load Methods

        /// <summary>
        /// <see cref="BaseSqlObject{TProperties}.StartLoadTrls"/> for details.
        /// </summary>
        /// <param name="enumTrlsMaskToLoad"></param>
        /// <param name="iconnection"></param>
        public override void StartLoadTrls(Enum enumTrlsMaskToLoad, IConnection iconnection, bool bBackground)
        {
            // The object is a dependency object, so its properties must be set on its dispatcher
            // thread. Calls from other threads are sent there synchronously with the same
            // arguments, and this call returns once that has run.
            if (!this.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<Enum, IConnection, bool>(StartLoadTrls), enumTrlsMaskToLoad, iconnection, bBackground);
                return;
            }

            // Properties must exist before the base load runs, because LoadTrl and
            // OnPropertiesLoaded read PropertiesTarget.
            if (PropertiesTarget == null)
                this.InitializeProperties(iconnection);

            base.StartLoadTrls(enumTrlsMaskToLoad, iconnection, bBackground);
        }

        /// <summary>
        /// First phase property loading. Just trace name to know the table name
        /// </summary>
        /// <param name="traceListTrl"></param>
        private void OnPropertiesLoaded(TraceListTrl traceListTrl)
        {
            var traceProperties = PropertiesTarget;
            // The trace is found by the object name set in InitializeProperties, and its full
            // trace file path becomes FileName. LoadTraceTableColumns and GetScript read FileName
            // later.
            var traceTrl = TraceTrl.GetTrl(traceListTrl.Connection, traceProperties.ObjectId.ObjectName);
            traceProperties.FileName = traceTrl.TraceFileFull;
            // None is the registered default, so the comparison style is fetched from the table's
            // database only once; later loads keep the first value.
            if (this.TableCollationComparisonStyle == EnumCollationComparisonStyle.None)
            {
                this.TableCollationComparisonStyle = DoeUtils.GetDatabaseComparisonStyle(traceListTrl.Connection, traceProperties.TableId.DatabaseName);
            }
        }

        /// <summary>
        /// Loading of the columns definition of the table under process
        /// </summary>
        /// <param name="iconnection"></param>
        public void LoadTableColumns(IConnection iconnection)
        {
            var traceProperties = this.PropertiesTarget;
            // On a linked server IsTableExistent is always true, so columns are always read there.
            // On the processed server they are read only when the table name is in TableNameItems.
            if (IsTableExistent(this))
            {
                var tableColumnTrl = TableColumnTrl.GetTrl(iconnection, traceProperties.TableDatabaseName, traceProperties.TableSchemaName, traceProperties.TableName);
                // Select is deferred: the column names are read from the trls each time
                // TableColumns is enumerated, not here.
                this.TableColumns = tableColumnTrl.GetTrls().Cast<ColumnTrl>().Select(columnTrl => columnTrl.Name);
            }
            else
                this.TableColumns = null;
        }

        /// <summary>
        /// Loading of the columns definition of the trace table under process
        /// </summary>
        /// <param name="iconnection"></param>
        public void LoadTraceTableColumns(IConnection iconnection)
        {
            var traceProperties = this.PropertiesTarget;
            // With no trace file known there are no trace columns, and TraceTableColumns is null.
            if (string.IsNullOrEmpty(traceProperties.FileName))
                this.TraceTableColumns = null;
            else
            {
                var traceTableColumnsTrl = TraceTableColumnsTrl.GetTrl(iconnection, traceProperties.FileName);
                // The column names are taken from the trace file's table. GetScript uses them as
                // the column list of an INSERT into an existing table.
                this.TraceTableColumns = traceTableColumnsTrl.FastTable.Columns.Cast<Quest.FastData.FastColumn>().Select(fastColumn => fastColumn.ColumnName);
            }
        }

        /// <summary>
        /// Load of collection of available linked servers using a clever instance of BaseLoadTrl
        /// </summary>
        /// <param name="traceImportProperties"></param>
        /// <param name="iconnection"></param>
        public static void LoadTableServers(TraceImportProperties traceImportProperties, IConnection iconnection)
        {
            // Linked servers are offered only when the target is not the processed server; on the
            // processed server the list is null.
            traceImportProperties.TableServerNameItems = traceImportProperties.IsProcessedServer ? null : LinkedServersListTrl.GetLinkedServersListTrl(iconnection).LinkedServers;
        }

        /// <summary>
        /// Load of collection of databases using a clever instance of BaseLoadTrl, if needed
        /// </summary>
        /// <param name="traceImportProperties"></param>
        /// <param name="iconnection"></param>
        public static void LoadTableDatabases(TraceImportProperties traceImportProperties, IConnection iconnection)
        {
            // The opposite rule to LoadTableServers: the database list is filled only for the
            // processed server and is null otherwise.
            traceImportProperties.TableDatabaseNameItems = !traceImportProperties.IsProcessedServer ? null :
                DatabaseListTrl.GetDatabaseListTrl(iconnection).DatabasesList.Cast<string>().ToList();
        }

        /// <summary>
        /// Loading of schemas containing suitable objects from a database i.a referenced in this table
        /// </summary>
        /// <param name="traceImportProperties"></param>
        /// <param name="iconnection"></param>
        public static void LoadTableSchemas(TraceImportProperties traceImportProperties, IConnection iconnection)
        {
            var sSchemaNamesList = new List<string>();
            // Schemas are read only for the processed server once a database is chosen. Otherwise
            // the list ends up empty rather than null.
            TrlCollection trlCollection = traceImportProperties.IsProcessedServer && !string.IsNullOrEmpty(traceImportProperties.TableId.DatabaseName) ?
                DatabaseObjectsLoader.GetObjectOwnerNamesList(iconnection, traceImportProperties.TableId.DatabaseName) : null;

            if (trlCollection != null)
            {
                foreach (ITrl iTrl in (List<ITrl>)trlCollection)
                {
                    sSchemaNamesList.Add(iTrl.Name);
                }
            }
            traceImportProperties.TableSchemaNameItems = sSchemaNamesList;
        }

        /// <summary>
        /// Loads names of tables user can fill from trace
        /// </summary>
        /// <param name="traceImportProperties"></param>
        /// <param name="iconnection"></param>
        public static void LoadTables(TraceImportProperties traceImportProperties, IConnection iconnection)
        {
            // Table names need the processed server plus both a schema and a database; if any is
            // missing the list is null. The final false argument is passed as it stands to
            // GetDatabaseObjects.
            traceImportProperties.TableNameItems =
                 (traceImportProperties.IsProcessedServer && !string.IsNullOrEmpty(traceImportProperties.TableId.SchemaName) && !string.IsNullOrEmpty(traceImportProperties.TableId.DatabaseName))
                 ? DatabaseObjectsLoader.GetDatabaseObjects(iconnection, traceImportProperties.TableId.DatabaseName, ToadObjectType.UserTable, traceImportProperties.TableId.SchemaName, false)
                    .Select(dbobjectIDStruct => dbobjectIDStruct.ObjectName).ToList()
                 : null;
        }

        /// <summary>
        /// Loads server name that will be used by SQL Profiler. This name is a part of server OLE DB data source element
        /// </summary>
        /// <param name="traceImportProperties"></param>
        /// <param name="iconnection"></param>
        public static void LoadLinkedServer(TraceImportProperties traceImportProperties, IConnection iconnection)
        {
            // Only for a linked server with a name: its OLE DB data source becomes the server name
            // handed to SQL Profiler. In every other case ServerNameSqlProfiler is left as it is.
            if (!traceImportProperties.IsProcessedServer && !string.IsNullOrEmpty(traceImportProperties.TableId.ServerName))
            {
                LinkedServerPropertiesTrl linkedServerPropertiesTrl = LinkedServerPropertiesTrl.GetTrl(iconnection, traceImportProperties.TableId.ServerName);
                traceImportProperties.ServerNameSqlProfiler = linkedServerPropertiesTrl.OleDbDataSource;
            }
        }

        /// <summary>
        /// Cleans internal cache of involved  trl objects and informs properties they have to load their data again
        /// </summary>
        /// <param name="iconnection"></param>
        public void RefreshData(IConnection iconnection)
        {
            var traceImportProperties = PropertiesTarget;
            // Clearing the trl caches makes the next loader calls query the server again instead
            // of reusing old lists.
            LinkedServersListTrl.GetLinkedServersListTrl(iconnection).InvalidateCache();
            DatabaseListTrl.GetDatabaseListTrl(iconnection).InvalidateCache();
            if (!string.IsNullOrEmpty(traceImportProperties.TableDatabaseName))
            {
                // The schema list trl is refreshed only when a database is chosen, since it is
                // kept per database.
                DoeUtils.RefreshSchemaListTrl(iconnection, traceImportProperties.TableDatabaseName);
            }

            // Nulling the item lists marks them as unloaded, so the properties fetch them again
            // through the static loaders.
            traceImportProperties.TableNameItems = null;
            traceImportProperties.TableSchemaNameItems = null;
            traceImportProperties.TableDatabaseNameItems = null;
            traceImportProperties.TableServerNameItems = null;
        }

        /// <summary>
        /// Initialization of SqlProfiler runner object that will be used by the Profiler runner object process.
        /// </summary>
        /// <param name="traceImportSqlObject"></param>
        public static void InitializeProfilerRunner(TraceImportSqlObject traceImportSqlObject)
        {
            var tTraceImportProperties = traceImportSqlObject.PropertiesTarget;
            // A new runner is built on every call and replaces the previous ProfilerRunner at the
            // end.
            var traceImportProfilerRunner = new SSSqlProfilerRunner();
            // Schema and database are attached only when a table name is set. With an empty table
            // name the runner gets no target table parts at all.
            if (!string.IsNullOrEmpty(tTraceImportProperties.TableName))
            {
                traceImportProfilerRunner.Table = new TaskItem(tTraceImportProperties.TableName);
                if (!string.IsNullOrEmpty(tTraceImportProperties.TableSchemaName))
                {
                    traceImportProfilerRunner.Schema = new TaskItem(tTraceImportProperties.TableSchemaName);
                }
                if (!string.IsNullOrEmpty(tTraceImportProperties.TableDatabaseName))
                {
                    traceImportProfilerRunner.Database = new TaskItem(tTraceImportProperties.TableDatabaseName);
                }
            }

            // Credentials are set only together with a server name. Without ServerNameSqlProfiler
            // the runner has no Server, Login or Password.
            if (!string.IsNullOrEmpty(tTraceImportProperties.ServerNameSqlProfiler))
            {
                traceImportProfilerRunner.Server = new TaskItem(tTraceImportProperties.ServerNameSqlProfiler);

                var isSqlServerAuthType = tTraceImportProperties.AuthenticationTypeSqlProfiler == EnumAuthenticationType.SqlServerAuthType;
                // Login is always set once a server is set: the SQL Profiler login name for SQL
                // Server authentication, an empty string for any other type.
                traceImportProfilerRunner.Login = new TaskItem(isSqlServerAuthType ? tTraceImportProperties.LoginNameSqlProfiler : string.Empty);
                // A password is passed only for SQL Server authentication and only when it is not
                // empty.
                if (isSqlServerAuthType && !string.IsNullOrEmpty(tTraceImportProperties.PasswordSqlProfiler))
                {
                    traceImportProfilerRunner.Password = new TaskItem(tTraceImportProperties.PasswordSqlProfiler);
                }
            }

            traceImportSqlObject.ProfilerRunner = traceImportProfilerRunner;
        }

        /// <summary>
        /// Will return true if the table under process exists in the database under process or the server is not yet precessed
        /// </summary>
        /// <param name="traceImportSqlObject"></param>
        /// <returns></returns>
        public static bool IsTableExistent(TraceImportSqlObject traceImportSqlObject)
        {
            var traceImportProperties = traceImportSqlObject.PropertiesTarget;
            var sTableName = traceImportProperties.TableName;
            // The || binds loosest. For a linked server the result is always true. For the
            // processed server it needs non-empty table, schema and database names plus a matching
            // entry in TableNameItems. Matching uses TableCollationComparisonStyle, so under a
            // case-insensitive style "Events" matches "EVENTS".
            var isTableExistent = !traceImportProperties.IsProcessedServer ||
                !string.IsNullOrEmpty(sTableName) && !string.IsNullOrEmpty(traceImportProperties.TableSchemaName) && !string.IsNullOrEmpty(traceImportProperties.TableDatabaseName)
                &&
                    (traceImportProperties.TableNameItems.Cast<string>()
                        .FirstOrDefault(sTableNamePar => 0 == DoeUtils.CompareDBObjectsNames(sTableNamePar, sTableName, traceImportSqlObject.TableCollationComparisonStyle)) != null);
            return isTableExistent;
        }

        /// <summary>
        /// Event service routine for change of some properties of the object handled.
        /// It triggers too other loads of missing values if needed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eUnused"></param>
        private void OnPropertiesUpdated(object sender, EventArgs eUnused)
        {
            var traceProperties = (TraceImportProperties)sender;
            // A change to any of the three name parts clears the cached table columns, because
            // they belong to the old table. IsTableExistent is then checked again for the new
            // name.
            if (_sTraceTableName != traceProperties.TableName || _sTraceTableSchemaName != traceProperties.TableSchemaName || _sTraceTableDatabaseName != traceProperties.TableDatabaseName)
            {
                _sTraceTableName = traceProperties.TableName;
                _sTraceTableSchemaName = traceProperties.TableSchemaName;
                _sTraceTableDatabaseName = traceProperties.TableDatabaseName;
                TableColumns = null;

                // The flag is flipped only when it differs from the fresh check, so its setter
                // runs only on a real change.
                if (traceProperties.IsTableExistent != IsTableExistent(this))
                {
                    traceProperties.IsTableExistent = !traceProperties.IsTableExistent;
                }
            }

            // When the target server changes and SQL Profiler is used against a linked server, its
            // OLE DB data source is read again as the profiler server name.
            if (_sTraceTableServerName != traceProperties.TableServerName)
            {
                _sTraceTableServerName = traceProperties.TableServerName;
                if (!traceProperties.IsProcessedServer && traceProperties.UseSqlProfiler && !string.IsNullOrEmpty(traceProperties.TableServerName))
                    LoadLinkedServer(traceProperties, traceProperties.Trl.Connection);
            }

            // Runs on the first event and whenever UseSqlProfiler flips. Turning it off changes
            // nothing here.
            if (_bnUseSqlProfiler != traceProperties.UseSqlProfiler || _bnUseSqlProfiler == null)
            {
                _bnUseSqlProfiler = traceProperties.UseSqlProfiler;
                if (traceProperties.UseSqlProfiler)
                {
                    var iconnection = traceProperties.Trl.Connection;
                    if (traceProperties.IsProcessedServer)
                    {
                        // On the processed server an empty profiler server name defaults to the
                        // connection's full instance name; a name already set is kept.
                        if (string.IsNullOrEmpty(traceProperties.ServerNameSqlProfiler))
                        {
                            // The connection options are cast to the SQL Server mediator, so this
                            // path assumes a SQL Server connection.
                            var sqlServerConnectMediator = (SqlServerConnectMediator)iconnection.ConnectOptions;
                            traceProperties.ServerNameSqlProfiler = sqlServerConnectMediator.FullInstanceName;
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(traceProperties.TableServerName))
                            LoadLinkedServer(traceProperties, iconnection);
                    }
                }
            }
        }

        /// <summary>
        /// Collection of suitable notifications for object handled
        /// </summary>
        /// <param name="itrlMain"></param>
        /// <returns></returns>
        public NotificationInfoCollection GetLastScriptingNotifications(ITrl itrlMain)
        {
            // The script-creation notice for the main trl is always first in the collection.
            var notificationInfo = new NotificationInfo(ObjectActivity.CreateScript, itrlMain);

            var notificationInfoCollection = new NotificationInfoCollection(notificationInfo);

            var traceImportProperties = this.PropertiesTarget;
            // A create-table notice is added only when GetScript takes the SELECT INTO path on the
            // processed server, which creates the target table.
            if (traceImportProperties.IsProcessedServer && !traceImportProperties.IsTableExistent)
            {
                var tableTrl = TableTrl.GetTableTrl(traceImportProperties.Trl.Connection, traceImportProperties.TableDatabaseName, traceImportProperties.TableSchemaName, traceImportProperties.TableName);
                notificationInfoCollection.Add(new NotificationInfo(ObjectActivity.CreateTable, tableTrl));
            }
            return notificationInfoCollection;
        }

        /// <summary>
        /// <see cref="BaseSqlObjectScripts{TProperties}.GetScript"/> for details.
        /// </summary>
        /// <param name="sbScript"></param>
        /// <param name="scriptOptions"></param>
        public override void GetScript(StringBuilder sbScript, ScriptOptions scriptOptions)
        {
            // The instance override hands over to the static builder, which holds the whole script
            // logic.
            GetScript(this, sbScript, scriptOptions);
        }

        /// <summary>
        /// Generate generic produced data from Sql Profiler Trace to database table script
        /// </summary>
        /// <param name="traceImportSqlObject"></param>
        /// <param name="sbScript"></param>
        /// <param name="scriptOptions"></param>
        public static void GetScript(TraceImportSqlObject traceImportSqlObject, StringBuilder sbScript, ScriptOptions scriptOptions)
        {
            if (traceImportSqlObject.IsDisposed)
                return;

            var traceImportProperties = traceImportSqlObject.PropertiesTarget;
            // A database change statement is written only for the processed server. A
            // linked-server target is named with four parts in the INSERT, so it carries its own
            // server and database.
            if (scriptOptions.UseStatementEnabled && traceImportProperties.IsProcessedServer)
                ScriptUtils.GetScriptChangeDB(traceImportProperties.TableDatabaseName, sbScript, scriptOptions);

            // sScript stays null when the target table does not exist. That null later picks the
            // SELECT INTO branch over the INSERT branch.
            string sScript = null;
            if (IsTableExistent(traceImportSqlObject))
            {
                sbScript.Append(ConstStrings.SqlKeyWord_INSERT_INTO).Append(ConstStrings.SqlDelimiter_Blank);
                // The processed server gets a two-part schema.table name, which relies on the
                // database change above. A linked server gets server.database.schema.table, with
                // each part bracketed.
                var sTableNames = traceImportProperties.IsProcessedServer ? new[] { traceImportProperties.TableSchemaName, traceImportProperties.TableName } :
                                      new[] { traceImportProperties.TableServerName, traceImportProperties.TableDatabaseName, traceImportProperties.TableSchemaName, traceImportProperties.TableName };
                sbScript.AppendLine(DoeUtils.EncloseInSquareBrackets(sTableNames));

                sbScript.Append(ConstStrings.SqlDelimiter_RoundOpen);
                var sbListScript = new StringBuilder(InitialScriptLength);
                ScriptUtils.GetScriptList(traceImportSqlObject.TraceTableColumns, sbListScript, scriptOptions);
                // The column list is kept in sScript so that the same list is used again after
                // SELECT and the inserted columns line up with the selected ones.
                sbScript.Append(sScript = sbListScript.ToString()).AppendLine(ConstStrings.SqlDelimiter_RoundClose);
            }

            sbScript.Append(ConstStrings.SqlKeyWord_SELECT).Append(ConstStrings.SqlDelimiter_Blank);

            // An existing table receives only the trace columns listed above. Otherwise all trace
            // columns are selected into a new schema.table.
            if (sScript != null)
            {
                sbScript.Append(sScript);
            }
            else
            {
                // With UseIdentityColumn the new table gets an extra column first, IDENTITY(int,
                // 1, 1) AS the bracketed row-number column name, which numbers rows from 1 in
                // steps of 1. It is followed by a comma and then the asterisk.
                if (traceImportProperties.UseIdentityColumn)
                {
                    sbScript.Append(ConstStrings.SqlKeyWord_IDENTITY).Append(ConstStrings.SqlDelimiter_RoundOpen).Append(ConstStrings.SqlSysTypeName_int);
                    sbScript.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlConstValue_1);
                    sbScript.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlConstValue_1);
                    sbScript.Append(ConstStrings.SqlDelimiter_RoundClose).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_AS);
                    sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(DoeUtils.EncloseInSquareBrackets(ConstStrings.SqlTrlColumnName_RowNumber));
                    sbScript.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank);
                }
                sbScript.Append(ConstStrings.SqlDelimiter_Asterisk);
                sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_INTO).Append(ConstStrings.SqlDelimiter_Blank);
                sbScript.Append(DoeUtils.EncloseInSquareBrackets(traceImportProperties.TableSchemaName, traceImportProperties.TableName));
            }
            sbScript.AppendLine().Append(ConstStrings.SqlKeyWord_FROM).Append(ConstStrings.SqlDelimiter_Blank);
            // On SQL Server 2000 or earlier the trace function is written with the double-colon
            // system function prefix. Later versions qualify it through GetScriptSystemSP with the
            // master database.
            if (scriptOptions.SSPlatforms.Is2000OrEarlier)
            {
                sbScript.Append(ConstStrings.SqlDelimiter_DoubleColon).Append(ConstStrings.SysName_fn_trace_gettable);
            }
            else
            {
                ScriptUtils.GetScriptSystemSP(sbScript, scriptOptions, ConstStrings.SysName_fn_trace_gettable, null, "master");
            }
            // The function receives the trace file path as a string literal, then the number of
            // rollover files.
            sbScript.Append(ConstStrings.SqlDelimiter_RoundOpen).Append(DoeUtils.EncloseInScriptString(traceImportProperties.FileName));
            sbScript.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank);
            string sNumberRolloverFiles = traceImportProperties.NumberRolloverFiles;
            // The Default constant is replaced by the SQL default keyword, while any other value
            // is written into the script as typed. For example, "3" makes the call end with , 3).
            sbScript.Append(sNumberRolloverFiles == ConstStrings.Default ? ConstStrings.SqlKeyWord_default : sNumberRolloverFiles);
            sbScript.Append(ConstStrings.SqlDelimiter_RoundClose);


            // A non-empty filter adds a WHERE keyword line, followed by the user's clause text as
            // it was typed.
            if (!string.IsNullOrEmpty(traceImportProperties.WhereClauseText))
            {
                sbScript.AppendLine();
                sbScript.AppendLine(ConstStrings.SqlKeyWord_WHERE).Append(traceImportProperties.WhereClauseText);
            }

            // Closes the import statement before the optional description script is added.
            ScriptUtils.AppendSemicolumnAndGo(sbScript, scriptOptions);


            // A table description adds an extended property script for the target table after the
            // import statement. Its text and options come from ExtendedPropsObjectInfo.
            if (!string.IsNullOrEmpty(traceImportProperties.TableDescription))
            {
                var extPropsObjInfo = ExtendedPropsObjectInfo.GetTableInfo(scriptOptions.SSPlatforms, traceImportProperties.TableDatabaseName, traceImportProperties.TableSchemaName, traceImportProperties.TableName);
                sbScript.AppendLine();
                sbScript.Append(extPropsObjInfo.AddScript(ExtendedPropertiesPL.DescriptionKeyName, traceImportProperties.TableDescription, scriptOptions));
            }
        }
   }
}
