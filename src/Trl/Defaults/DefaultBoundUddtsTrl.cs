/*
 * Lists the user-defined data types bound to defaults in one database. The query is a shared
 * statement that Init fills with SQL for each server version, and @DatabaseName comes from the
 * schema part of the locator. Init should run before instances load data so the shared statement
 * holds its variants. CreateAdapter limits unfiltered loads to non-system objects unless the
 * global setting shows them. FilterInfoType and CreateAdapter both choose filter classes by the
 * server's major version.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.Trl;

using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Util;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Filter;

namespace Quest.Toad.SqlServer.Trl.Defaults
{
    public sealed class DefaultBoundUddtsTrl : LhsListInSchemaSqlTrl
    {
        #region Nested Trls
        /// <summary>
        /// One statement object is shared by every instance; it starts with no versioned SQL, and
        /// Init adds the three server-version variants.
        /// </summary>
        private static Sql SqlStatementsList = new Sql(typeof(DefaultBoundUddtsTrl),
                        "DefaultBoundUDDTsTrl", "List of UDDTs bound to default.");
        #endregion

        #region Initializers
        public DefaultBoundUddtsTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // Binds the shared statement and passes the locator's schema part as @DatabaseName, so
            // a locator whose schema is Sales queries with @DatabaseName = 'Sales'.
            Sql = SqlStatementsList;
            Parameters = new object[]{
                new System.Data.SqlClient.SqlParameter("@DatabaseName", Parser.Schema) };
        }
        #endregion

        #region Implementation

        public override string Name { get { return Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Database Objects"); } }

        protected override object EncapsulateData(object data)
        {
            // Loaded data is wrapped in a SqlServerListCache tied to this node.
            return new SqlServerListCache(this, data);
        }

        protected override ToadDataAdapter CreateAdapter(System.Data.IDbConnection connection, FilterInfo filterInfo, bool countOnly)
        {
            // A supplied, active filter passes through unchanged. System objects are excluded here
            // only when no filter, or an unfiltered one, was given and ShowSystemObjects is off.
            if (filterInfo == null || filterInfo.Unfiltered)
            {
                if (!SqlServerSettings.Instance.ShowSystemObjects)
                {
                    SimpleFilterInfo sysObjects = null;
                    // Major version 9 and up takes the 2005 system-object filter and older servers
                    // take the 2K one, the same split FilterInfoType uses.
                    if (Connection.Version.Major >= 9)
                    {
                        sysObjects = new SysObject2005FilterInfo();
                    }
                    else
                    {
                        sysObjects = new SysObject2KFilterInfo();
                    }
                    sysObjects.ShowSystemObjects = false;
                    sysObjects.CriteriaType = FilterCriteriaType.EXCLUDED;
                    // The exclusion filter is wrapped in a FixedFilterInfo with EXCLUDED criteria,
                    // so matching system objects are left out of the result.
                    filterInfo = new FixedFilterInfo(sysObjects);
                }
            }
            return base.CreateAdapter(connection, filterInfo, countOnly);
        }

        public static ITrl CreateTrl(ITrl itrl)
        {
            // The child locator is the parent's location with this class name added as a new path
            // segment.
            return new DefaultBoundUddtsTrl(itrl.Location + "/" + typeof(DefaultBoundUddtsTrl).Name,
                 itrl.Connection);
        }

        public override Type FilterInfoType
        {
            get
            {
                // Filter class follows the same version split as CreateAdapter: the 2005 variant
                // for major version 9 and up, the 2K variant below that.
                if (Connection.Version.Major >= 9)
                {
                    return typeof(DBObjectName2005FilterInfo);
                }
                return typeof(DBObjectName2KFilterInfo);
            }
        }

        public static void Init()
        {
            // Registers one statement for each SqlServer version string: 8.0, 9.0 and 10.0.
            SqlStatementsList.Add(Quest.Toad.SqlServer.Query.Defaults.DefaultBoundUddts2K,
                "SqlServer", "8.0");
            SqlStatementsList.Add(Quest.Toad.SqlServer.Query.Defaults.DefaultBoundUddts2005,
                "SqlServer", "9.0");
            SqlStatementsList.Add(Quest.Toad.SqlServer.Query.Defaults.DefaultBoundUddts2008,
                "SqlServer", "10.0");
        }

        public static DefaultBoundUddtsTrl GetDefaultBoundUddtsTrl(IConnection connection, string databaseName)
        {
            // Type and DatabaseObject are both set to DEFAULT before the class name is appended,
            // so the locator points at the defaults branch of the given database.
            TrlParser parser = TrlHelper.GetParser(connection, databaseName);
            parser.Type = "DEFAULT";
            parser.DatabaseObject = "DEFAULT";
            DefaultBoundUddtsTrl trl = new DefaultBoundUddtsTrl(parser.Trl + "/" + typeof(DefaultBoundUddtsTrl).Name, connection);
            return trl;
        }

        #endregion
    }
}
