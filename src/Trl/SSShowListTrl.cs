/*
 * Base for SQL Server list trls that adds two behaviours to ShowListTrl: switching the database
 * context on SqlAzure and turning an empty result into an exception. The constructor picks
 * designatedSchema from the parser for most Azure trl types. CreateAdapter hooks each adapter so
 * that its select connection is switched to that schema, falling back to the connection's own
 * database if the switch fails. When a query is done, QueryDone_EventHandler stores a
 * TrlHasNoDataException if the FastTable has no columns, and otherwise calls OnQueryDone so
 * subclasses can reshape the table. ExecuteQuery takes and clears that stored exception and throws
 * it after the base query returns.
 */
using Quest.Toad.Db;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Common.CustomTrlParser;
using System;
using System.Data;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Trl
{
    /// <summary>
    /// All sql server trls with show a list of column will be inherited from this class
    /// </summary>
    public abstract class SSShowListTrl : ShowListTrl
    {
        #region Constructors

        public SSShowListTrl(string trl, Quest.Toad.Db.IConnection conn, Quest.Toad.Trl.ShowTrlCallback showCallback, Quest.Toad.Trl.CreateTrlCallback createCallback)
            : base(trl, conn, showCallback, createCallback)
        {
            //For Azure we need to delay changing the schema until we actually queries the database otherwise we run into problem where to catalog view are not accessible.
            if (conn.Type == "SqlAzure")
            {
                // LOGIN, DATABASE (except its FEDERATION object), EXSTOREDPROC and FIREWALL keep
                // the default "master". For example, a trl of another type with schema "Sales"
                // sets designatedSchema to "Sales", as does DATABASE with object "FEDERATION".
                if (Parser.Type != "LOGIN" &&
                   (Parser.Type != "DATABASE" || (Parser.Type == "DATABASE" && Parser.DatabaseObject == "FEDERATION")) &&
                   (Parser.Type != "EXSTOREDPROC" && Parser.Type != "FIREWALL"))
                {
                    // A null or empty parser schema leaves the current value in place.
                    designatedSchema = !string.IsNullOrEmpty(Parser.Schema) ? Parser.Schema : designatedSchema;
                }
            }
            // Subscribed once per instance, so every query completion of this trl is checked for
            // columns.
            QueryDone += new EventHandler(QueryDone_EventHandler);
        }
        #endregion // Constructors

        /// <summary>
        /// Hook for subclasses, called only when the result has at least one column; this base
        /// version does nothing.
        /// </summary>
        protected virtual void OnQueryDone(object sender, FastTable fastTable)
        {
        }

        protected override ToadDataAdapter CreateAdapter(IDbConnection dBConn, FilterInfo filterInfo, bool countOnly)
        {
            ToadDataAdapter toadAdapter = base.CreateAdapter(dBConn, filterInfo, countOnly);
            // Each new adapter gets its own subscription, so the schema switch is attempted for
            // every query this trl runs through CreateAdapter.
            toadAdapter.BeforeExecutionSetup += new EventHandler(BeforeExecutionSetup_EventHandler);
            return toadAdapter;
        }

        private void BeforeExecutionSetup_EventHandler(object sender, EventArgs e)
        {
            if (Connection.Type == "SqlAzure")
            {
                // The adapter's select command connection is the one whose database context is
                // switched.
                var azureConn = (sender as ToadDataAdapter).DbDataAdapter.SelectCommand.Connection;
                // If the switch fails, designatedSchema becomes the database the connection is
                // already on, so later queries target that database and do not retry the failed
                // one.
                if (!((SqlServerConnection)base.Connection).TryChangeConnectionSchema(azureConn, designatedSchema))
                {
                    //Resetting the designatedschema to azure database.
                    designatedSchema = azureConn.Database;
                }
            }
        }

        /// <summary>
        /// Set by the QueryDone handler and consumed by ExecuteQuery; holds at most one pending
        /// exception.
        /// </summary>
        private TrlHasNoDataException _trlHasNoDataException;
        private string designatedSchema = "master";
        /// <summary>
        /// The finally block clears the pending exception even when base.ExecuteQuery throws, so an
        /// earlier no-data error does not carry into the next run. It is thrown only when the base
        /// query completes without an exception.
        /// </summary>
        protected override void ExecuteQuery()
        {
            TrlHasNoDataException exception = null;
            try
            {
                base.ExecuteQuery();
            }
            finally
            {
                if (_trlHasNoDataException != null)
                {
                    exception = _trlHasNoDataException;
                    _trlHasNoDataException = null;
                }
            }

            if (exception != null)
            {
                throw exception;
            }
        }

        private void QueryDone_EventHandler(object sender, EventArgs e)
        {
            // check the results
            FastTable fastTable = FastTable;
            // int.MinValue marks a missing table or column collection, so the exception can tell
            // it apart from a table with zero columns; both count as no data.
            int nColumnCount =
                fastTable == null || fastTable.Columns == null
                    ? int.MinValue
                    : fastTable.Columns.Count;
            if (nColumnCount <= 0)
            {
                _trlHasNoDataException = new TrlHasNoDataException(this.Location, nColumnCount);
                return;
            }

            OnQueryDone(sender, fastTable);
        }

        /// <summary>
        /// Builds and throws the no-data exception at once with this trl's location and the given
        /// column count.
        /// </summary>
        private void Throw_HasNoDataException(int nColumnCount)
        {
            TrlHasNoDataException exception = new TrlHasNoDataException(this.Location, nColumnCount);
            throw exception;
        }

    } // class SSShowListTrl
} // namespace Quest.Toad.SqlServer.Trl
