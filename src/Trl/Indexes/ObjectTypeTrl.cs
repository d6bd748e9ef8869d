/*
 * Looks up the type code and system-object flag of one named database object. Both constructors
 * bind a database, owner and name to a shared Sql statement whose query variants Init registers.
 * After loading, the Type and IsSystemObject properties read the first row of the FastTable. They
 * fall back to an empty string or false when no table or row is there.
 */
#region

using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Trl.ServiceBroker;

#endregion

namespace Quest.Toad.SqlServer.Trl.Indexes
{
    /// <summary>
    /// Defines a specific Index object TRL
    /// </summary>
    public sealed class ObjectTypeTrl : SSSqlTrl
    {
        /// <summary>
        /// Created once and shared by every instance, but it holds no query variants until Init
        /// adds them, so Init has to run before any instance loads data.
        /// </summary>
        static Sql sqlStatement = new Sql(typeof(ObjectTypeTrl), "LoadObjectType",
                                          "Load object type");

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="uri">the TRL to base this object from</param>
        /// <param name="conn">the TrlConnection to use</param>
        /// <param name="owner">the object's owner</param>
        /// <param name="objectName">the object's name</param>
        public ObjectTypeTrl(string uri, IConnection conn, string owner, string objectName) : base(uri, conn)
        {
            // The database name is taken from the Schema part of this TRL, so the caller supplies
            // only the owner and the object name.
            SqlParameter param1 = new SqlParameter("@DatabaseName", Parser.Schema);
            SqlParameter param2 = new SqlParameter("@ObjectOwner", owner);
            SqlParameter param3 = new SqlParameter("@ObjectName", objectName);

            Sql = sqlStatement;
            Parameters = new object[] {param1, param2, param3};
        } // ObjectTypeTrl

        public ObjectTypeTrl(string uri, IConnection conn, string databaseName, string objectOwner, string objectName)
            : base(uri, conn)
        {
            // Builds the same three parameters as the other constructor, except that the caller
            // names the database instead of it coming from the TRL.
            SqlParameter param1 = new SqlParameter("@DatabaseName", databaseName);
            SqlParameter param2 = new SqlParameter("@ObjectOwner", objectOwner);
            SqlParameter param3 = new SqlParameter("@ObjectName", objectName);

            Sql = sqlStatement;
            Parameters = new object[] {param1, param2, param3};
        } // ObjectTypeTrl

        public static void Init()
        {
            // Each Add pairs a query with a connection type and a version string; three variants
            // are registered on the one shared statement.
            sqlStatement.Add(Quest.Toad.SqlServer.Query.Indexes.ObjectType2k, "SqlServer", "8.0");
            sqlStatement.Add(Quest.Toad.SqlServer.Query.Indexes.ObjectType2005, "SqlServer", "9.0");
            sqlStatement.Add(Quest.Toad.SqlServer.Query.Indexes.AzureObjectType1_0, "SqlAzure", "10.25");

            
        }

        #region ITrl Members

        /// <summary>
        /// Loaded data is kept inside a DBObjectLiveCache bound to this TRL rather than stored
        /// bare.
        /// </summary>
        protected override object EncapsulateData(object data)
        {
            return new DBObjectLiveCache(this, data);
        }

        #endregion


        #region Properties

        public string Type
        {
            get
            {
                string value = string.Empty;
                // Only the first row is read; any further rows are ignored.
                if (FastTable != null && FastTable.Rows.Count > 0)
                {
                    value = DoeUtils.ReadSqlStringField(FastTable.Rows[0], "Type");
                }
                // Trimming turns a padded code such as "X " into "X"; with no table or no rows the
                // empty default comes back unchanged.
                return value.Trim();
            }
        }
        
        public bool IsSystemObject
        {
            get
            {
                bool value = false;
                if (FastTable != null && FastTable.Rows.Count > 0)
                {
                    value = DoeUtils.ReadSqlBooleanField(FastTable.Rows[0], "IsSystemObject");
                }
                
                return value;
            }
        }

        #endregion
    }
}
