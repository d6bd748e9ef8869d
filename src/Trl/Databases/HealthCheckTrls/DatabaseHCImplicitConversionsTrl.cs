using System;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Trl;
using Quest.FastData;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.Databases.HealthCheckTrls
{
    /// <summary>
    /// Database health check implicit conversions
    /// </summary> 
    public class DatabaseHCImplicitConversionsTrl : SqlTrl
    {
        private static Sql sqlQuery;

        /// <summary>
        /// Creates a new DatabaseHCImplicitConversionsTrl
        /// </summary>
        /// <param name="trl"></param>
        /// <param name="conn"></param>
        public DatabaseHCImplicitConversionsTrl( string trl, IConnection conn )
            : base( trl, conn )
        {
            // The database name is read from the Schema part of the TRL and passed as the only
            // query parameter.
            TrlParser parser = new TrlParser( trl );

            Sql = sqlQuery;
            Parameters = new string[] { parser.Schema };
        }

        /// <summary>
        /// Post process the result data. 
        /// Add a special index rendered column
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected override void Done( object sender, EventArgs args )
        {
            // With no result columns the table is left as it is, but CompletelyDone still runs.
            if ( FastTable != null && FastTable.Columns.Count > 0 )
            {
                // Inserted at position 0 so the icon column comes first; the blank caption hides
                // its header text.
                FastTable.Columns.Insert( 0, new Quest.FastData.FastColumn( "SpecialImageIndexColumn", typeof( Int32 ) ) );
                FastUtil.RenameCaption( FastTable , "SpecialImageIndexColumn", " ");

                foreach ( FastRow row in FastTable.Rows )
                {
                    // A missing or unparsable flag counts as 0 and shows the folder icon; any
                    // non-zero value shows the warning icon.
                    row[ "SpecialImageIndexColumn" ] = DoeUtils.ConvertToInt( row[ "Has implicit conversions" ], 0 ) == 0 ? ( int )Toad.ImageIndex.TreeFolderOpen : ( int )Toad.ImageIndex.TunerWarning;
                }

                // Accepting the changes keeps the added icon values from being treated as pending
                // edits.
                FastTable.AcceptChanges();
            }

            CompletelyDone();
        }

        /// <summary>
        /// Initialize the sql for database health check implicit conversions
        /// </summary>
        public static void Init()
        {
            sqlQuery = new Sql( typeof( DatabaseHCImplicitConversionsTrl ),
                                    "DatabaseHCImplicitConversionsTrl",
                                    "Database health check implicit conversions",
                                    Quest.Toad.SqlServer.Query.Databases.DatabaseHCImplicitConversions2005,
                                    "SqlServer",
                                    "9.0"
                                  );
        }

        /// <summary>
        /// Gets the string for a database health check implicit conversions trl locator
        /// </summary>
        /// <param name="iconnection">The connection</param>
        /// <param name="databaseName">The database</param>
        /// <returns>The TRL string</returns>
        public static string GetTrlLocator( IConnection iconnection, string databaseName )
        {
            TrlParser parser = new TrlParser( iconnection.TypeTrl );

            parser.Type = "DATABASE";
            parser.Schema = databaseName;
            parser.DatabaseObject = string.Empty;
            // Same layout as the other health check locators, with only this second extra part
            // different.
            parser.Extra = new string[] { string.Empty, "DATABASEHCIMPLICITCONVERSIONS" };

            return parser.Trl;
        }

        /// <summary>
        /// Gets a trl for a database health check implicit conversions
        /// </summary>
        /// <param name="iconnection">The connection.</param>
        /// <param name="databaseName">The database name.</param>
        /// <returns>the database health check implicit conversions trl</returns>
        public static DatabaseHCImplicitConversionsTrl GetTrl( IConnection iconnection, string databaseName )
        {
            string lastDBCCTrl = GetTrlLocator( iconnection, databaseName );

            DatabaseHCImplicitConversionsTrl lastDBCC = new DatabaseHCImplicitConversionsTrl( lastDBCCTrl, iconnection );

            return lastDBCC;
        }
    }
}
