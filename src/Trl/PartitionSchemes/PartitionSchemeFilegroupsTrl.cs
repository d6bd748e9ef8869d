using System.Collections.Generic;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Util;
using System.Data.SqlClient;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Trl.PartitionSchemes
{
    /// <summary>
    /// The filegroups part of the partition scheme
    /// </summary>
    public class PartitionSchemeFilegroupsTrl : Quest.Toad.Trl.SqlTrl
    {
        /// <summary>
        /// Create the partition scheme filegroups trl.
        /// </summary>
        /// <param name="trl"></param>
        /// <param name="conn"></param>
        public PartitionSchemeFilegroupsTrl( string trl, IConnection conn )
            : base( trl, conn )
        {
            // In this TRL the Schema part holds the database name and DatabaseObject holds the
            // scheme name.
            SqlParameter param = new SqlParameter( @"@DatabaseName", Parser.Schema );
            SqlParameter param2 = new SqlParameter( @"@SchemeName", Parser.DatabaseObject );

            Parameters = new object[] { param, param2 };

            Sql = sqlQuery;
        }

        /// <summary>
        /// Initialize the partition scheme filegroups
        /// </summary>
        public static void Init()
        {
            // Only a 9.0 query is added, so servers older than that have no query text.
            sqlQuery.Add( Quest.Toad.SqlServer.Query.PartitionSchemes.PartitionSchemeFilegroups2005, "SqlServer", "9.0" );
        }

        /// <summary>
        /// gets the list of filegroups
        /// </summary>
        public List< string > Filegroups
        {
            get
            {
                List< string > result = new List< string >();

                // FastTable must already be loaded; every row's Filegroup value must be a string,
                // because a DBNull value makes the cast throw.
                foreach ( FastRow row in FastTable.Rows )
                {
                    result.Add( ( string ) row[ "Filegroup" ] );
                }

                return result;
            }
        }

        /// <summary>
        /// The field is initialised when the class is first used, so it already exists before Init
        /// adds query text to it.
        /// </summary>
        private static Sql sqlQuery = new Sql( typeof( PartitionSchemeFilegroupsTrl ), "PartitionSchemeFilegroupsTrl", "Partition Scheme Filegroups" );

        /// <summary>
        /// gets the locator for the trl
        /// </summary>
        /// <param name="iconnection">the connection</param>
        /// <param name="databaseName">the database name</param>
        /// <param name="schemeName">the scheme name</param>
        /// <returns></returns>
        public static string GetTrlLocator( IConnection iconnection, string databaseName, string schemeName )
        {
            string partScheme = PartitionSchemes.PartitionSchemeTrl.GetTrlLocator( iconnection, databaseName, schemeName );

            // For example scheme S in database D gives the partition scheme TRL for D and S
            // followed by "/PARTITIONSCHEMEFILEGROUPS".
            return partScheme + "/PARTITIONSCHEMEFILEGROUPS";
        }

        /// <summary>
        /// gets the trl
        /// </summary>
        /// <param name="iconnection">the connection</param>
        /// <param name="databaseName">the database name</param>
        /// <param name="schemeName">the scheme name</param>
        /// <returns></returns>
        public static PartitionSchemeFilegroupsTrl GetTrl( IConnection iconnection, string databaseName, string schemeName )
        {
            string foreignKeyTrl = GetTrlLocator( iconnection, databaseName, schemeName );

            PartitionSchemeFilegroupsTrl foreignKey = new PartitionSchemeFilegroupsTrl( foreignKeyTrl, iconnection );

            return foreignKey;
        }
    }
}
