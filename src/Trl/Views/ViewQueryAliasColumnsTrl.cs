/*
 * Finds the columns a view query would return without reading its rows. The query text is wrapped
 * in a batch that sets FMTONLY inside a transaction, and the resulting table's column names are
 * read back. Init must first register the placeholder entries for SQL Server and Azure, because
 * the constructor looks up the matching one and builds a private Sql holding the wrapped script.
 * GetTrl is the entry point: its location carries the database name, which GetScript reads back
 * through Parser.Schema to switch databases.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Attributes;
using Quest.Toad.SqlServer.Trl.StoredProcs;
using Quest.Toad.SqlServer.Doe.Views;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Views
{
    public sealed class ViewQueryAliasColumnsTrl : SSSqlTrl
    {
        /// <summary>
        /// Shared registry of platform and version entries. Init fills it with placeholder text
        /// only; the constructor takes its name, description and database type from here.
        /// </summary>
        private static Sql sqlStatement = new Sql(
        typeof(ViewQueryAliasColumnsTrl), "ViewQueryAliasColumnsTrl", "Check view columns aliases");

        public ViewQueryAliasColumnsTrl(string sLocation, IConnection conn, string script) : base(sLocation, conn)
        {
            SSSqlPlatforms sSqlPlatform = new SSSqlPlatforms(conn);
            SSSqlPlatforms.EnumSSSqlPlatforms platformVersion;

            // Every non-Azure connection maps to the same platform value, whatever its server
            // version, so all SQL Server connections share one version entry.
            platformVersion = sSqlPlatform.IsAzure ? SSSqlPlatforms.EnumSSSqlPlatforms.SSAzure : SSSqlPlatforms.EnumSSSqlPlatforms.SS2000OrEarlier;

            Quest.Toad.Db.DatabaseVersion minVersion = Utils.MinDatabaseVersion(platformVersion);                                
            
            // First throws if no entry matches both the connection type and this minimum version,
            // for example when Init has not run yet.
            var sqlVersion = sqlStatement.Versions
                                         .Where(sqlver => sqlver.Database == conn.Type && sqlver.Version == minVersion)
                                         .First();

            string strScriptFinal = GetScript(script, sSqlPlatform);

            // This trl runs its own statement, holding its script for the version entry found
            // above, so the placeholder text registered in Init is never what runs and trls made
            // for other scripts do not change it.
            this.Sql = new Sql(typeof(ViewQueryAliasColumnsTrl), sqlStatement.Name, sqlStatement.Description, strScriptFinal, sqlVersion.Database, platformVersion.GetDbVersionAttr());
        }

        /// <summary>
        /// This method should handle the invalidation of the cache.  Usually this
        /// means removing metadata about the object(s) that have changed allowing
        /// the Trl to reload them from the database.
        /// </summary>
        public override void InvalidateCache()
        {
        }

        /// <summary>
        /// Results are handed back wrapped in an EmptyStubLiveCache bound to this trl, which
        /// matches InvalidateCache having nothing to remove.
        /// </summary>
        protected override object EncapsulateData(object data)
        {
            return new EmptyStubLiveCache(this, data);
        }

        protected override ToadDataAdapter CreateAdapter(IDbConnection connection, FilterInfo filterInfo, bool countOnly)
        {
            // Both handlers are attached before the adapter is returned. Advanced error handling
            // is enabled on the select command's connection at BeforeExecutionSetup and disabled
            // again at AfterExecutionSetup.
            ToadDataAdapter myAdapter = base.CreateAdapter(connection, filterInfo, countOnly);
            myAdapter.BeforeExecutionSetup += new EventHandler(adapter_BeforeExecutionSetup);
            myAdapter.AfterExecutionSetup += new EventHandler(adapter_AfterExecutionSetup);

            return myAdapter;
        }

        private void adapter_AfterExecutionSetup(object sender, EventArgs e)
        {
            ToadDataAdapter adapter = (ToadDataAdapter)sender;
            adapter.Connection.DisableAdvancedErrorHandling(adapter.DbDataAdapter.SelectCommand.Connection);
        }

        private void adapter_BeforeExecutionSetup(object sender, EventArgs e)
        {
            ToadDataAdapter adapter = (ToadDataAdapter)sender;
            adapter.Connection.EnableAdvancedErrorHandling(adapter.DbDataAdapter.SelectCommand.Connection);
        }

        private string GetScript(string script, SSSqlPlatforms ssSqlPlatforms)
        {
            // The extra 32 characters are only a starting capacity; the builder grows as the
            // wrapper statements are appended.
            StringBuilder WholeScript = new StringBuilder(script.Length + 32);
            ScriptOptions scriptOptions = ScriptOptions.ScriptOptionsForRecreateSource;

                        
            // Only non-Azure connections get a database change, taken from the location's Schema
            // part. Batch separators are switched off so the wrapped text stays a single batch for
            // one command.
            if (!ssSqlPlatforms.IsAzure)
            {
                scriptOptions.BatchSeparatorEnabled = false;
                ScriptUtils.GetScriptChangeDB(Parser.Schema, WholeScript, scriptOptions);
            }            
                        
            WholeScript.Append(ConstStrings.SqlKeyWord_BEGIN_TRANSACTION);
            ScriptUtils.AppendSemicolumn(WholeScript, scriptOptions).AppendLine();
            
            // With FMTONLY on, the server returns only result-set metadata, so the query yields
            // its column shape and no rows.
            WholeScript.Append(ConstStrings.SqlKeyWord_SET).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_FMTONLY);
            WholeScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_ON);
            ScriptUtils.AppendSemicolumn(WholeScript, scriptOptions).AppendLine();

            // The caller's script goes in unchanged between the setup statements and the commit.
            // FMTONLY is switched off again after the commit.
            WholeScript.AppendLine(script);

            WholeScript.Append(ConstStrings.SqlKeyWord_COMMIT_TRANSACTION);
            ScriptUtils.AppendSemicolumn(WholeScript, scriptOptions).AppendLine();

            WholeScript.Append(ConstStrings.SqlKeyWord_SET).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_FMTONLY);
            WholeScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlKeyWord_OFF);
            ScriptUtils.AppendSemicolumn(WholeScript, scriptOptions);

            return WholeScript.ToString();
        }

        /// <summary>
        /// Initialization of internal static SQL statements
        /// </summary>
        public static void Init()
        {
            // These placeholder texts are never executed. They only give the constructor a version
            // entry to match for each platform.
            sqlStatement.Add("<Script_replacement>", "SqlServer", "8.0");
            sqlStatement.Add("<Script_replacement>", "SqlAzure", "10.25");
        }

        /// <summary>
        /// Builds one entry per column of the last result, in column order. The type is always left
        /// empty, since only names come back from the metadata-only run.
        /// </summary>
        public List<ViewColumnProperties> GetColumnsInQueryTextView
        {
            get
            {
                List<ViewColumnProperties> vwColProperties = new List<ViewColumnProperties>();
                
                FastTable fastTable = FastTable;

                foreach (FastColumn column in fastTable.Columns)
                {
                    string strName = string.Empty;
                    string strType = string.Empty;

                    strName = column.ColumnName;
                    if (string.IsNullOrEmpty(strName))
                    {
                        // A column whose name is empty, such as an unaliased expression, is listed
                        // as "No column name" between square-bracket delimiters.
                        strName = ConstStrings.SqlDelimiter_SquareOpen + "No column name" + ConstStrings.SqlDelimiter_SquareClose;
                    }                    

                    ViewColumnProperties vwColProps = new ViewColumnProperties(strName, strType);

                    vwColProperties.Add(vwColProps);
                }

                return vwColProperties;
            }
        }

        /// <summary>
        /// Return ViewQueryAliasColumnsTrl for the given view script
        /// </summary>
        /// <param name="connection">The connection used</param>
        /// <param name="databaseName">The database name</param>
        /// <param name="script">The view query script</param>
        /// <returns>The alias columns trl for the view query</returns>
        public static ViewQueryAliasColumnsTrl GetTrl(IConnection connection, string databaseName, string script)
        {
            // The location carries the database name, which the constructor's GetScript uses for
            // the database change on SQL Server.
            string trlLocation = ViewQueryAliasColumnsTrl.GetTrlLocation(connection, databaseName);
            ViewQueryAliasColumnsTrl columnsTrl = new ViewQueryAliasColumnsTrl(trlLocation, connection, script);
            return columnsTrl;
        }
        #region private methods

        /// <summary>
        /// Retrieves the view trl location
        /// </summary>
        /// <param name="connection">The connection to use</param> 
        /// <param name="databaseName">The database name</param>
        /// <returns>The trl location</returns>
        private static string GetTrlLocation(IConnection connection, string databaseName)
        {
            // The database name goes into the Schema part of the location; that is where
            // Parser.Schema later finds it.
            string trlString = new TrlParser(connection.TypeTrl)
            {
                Type = "VIEW-COLUMNS_ALIASES",
                Schema = databaseName
            }.Trl;

            return trlString;
        }

        #endregion
    }
}
