using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Stmts = Quest.Toad.SqlServer.Query.Tables;

namespace Quest.Toad.SqlServer.Trl.Tables
{
    using Quest.Toad.SqlServer.Doe.Utils;
    using Quest.Toad.SqlServer.Trl.Databases;

    /// <summary>
    /// Lists the tables of one database, taking its name from Parser.Schema. On Azure it can switch
    /// to a query that joins partition stats when VIEW DATABASE STATE is granted.
    /// </summary>
    public sealed class TableListTrl : LhsListInSchemaSqlTrl, ITrlImages, ITrlHelpTopic, ITrlHasColumnList, ITrlListSource, IPrerequisite<object, object>
    {
        /// <summary>
        /// Built on first use and thread-safe. The Azure text gets the sys.dm_db_partition_stats
        /// join so that "ps.row_count" in the Row Count extra column resolves; index_id &lt; 2
        /// keeps only the heap or clustered index, summed over partitions to one row per table.
        /// </summary>
        private static Lazy<Sql> s_lzListTablesExtendedSql = new Lazy<Sql>(
            () =>
            {
                Sql listTablesExtendedSql = new Sql(
                    typeof(TableListTrl),
                    "TableListWRowCount",
                    "Get a list of tables with row count",
                    Stmts.AzureTableList1_0.Replace(
                        "{{HasViewDatabaseState}}",
                        "INNER JOIN (SELECT object_id, SUM(row_count) AS row_count FROM sys.dm_db_partition_stats WHERE index_id < 2 GROUP BY object_id) ps ON ps.object_id = obj.object_id"),
                    "SqlAzure",
                    "10.25");
                listTablesExtendedSql.Add(Stmts.TableList2K, "SqlServer", "8.0");
                listTablesExtendedSql.Add(Stmts.TableList2005, "SqlServer", "9.0");
                listTablesExtendedSql.Add(Stmts.TableList2012, "SqlServer", "11.0");
                return listTablesExtendedSql;
            }, 
            isThreadSafe: true);
        /// <summary>
        /// Target constructor.
        /// </summary>
        public TableListTrl(string trl, IConnection conn) : base(trl, conn)
        {
            Sql = Quest.Toad.Db.CommonSql.ListTables;
            this.Parameters = new object[]
            {
                new SqlParameter("@DatabaseName", this.Parser.Schema)
            };
        }

        /// <summary>
        /// Gets name of the <see cref="TableListTrl"/> trl.
        /// </summary>
        public override string Name
        {
            get
            {
                return Strings.GetLocalizedName("Tables");
            }
        }

        /// <summary>
        /// Gets and sets the description of the <see cref="TableListTrl"/> trl.
        /// </summary>
        public override string Description
        {
            get
            {
                if (this.Parser.Schema == null)
                {
                    return base.Description;
                }
                else
                {
                    // Example: "Tables Sales" when the database is Sales.
                    return Global.GetString(typeof(TableListTrl), "{0} {1}", Name, this.Parser.Schema);
                }
            }
            set
            {
                base.Description = value;
            }
        }

        protected override object EncapsulateData(object data)
        {
            return new Quest.Toad.SqlServer.LiveCache.TableListCache(this, data);
        }

        /// <summary>
        /// Creates a <see cref="ToadDataAdapter"/> instance to use for querying the trl.
        /// </summary>
        /// <param name="connection">The connection which the adapter should use.</param>
        /// <param name="filterInfo">The filter to apply to the adapter or <c>null</c>.</param>
        /// <param name="countOnly">
        /// <c>true</c> if the returned query should only be a count, <c>false</c> otherwise.
        /// </param>
        /// <returns>A <see cref="ToadDataAdapter"/> instance.</returns>
        protected override Quest.Toad.Db.ToadDataAdapter CreateAdapter(IDbConnection connection, Quest.Toad.Filter.FilterInfo filterInfo, bool countOnly)
        {
            Sql sqlToUse = null;

            Quest.Toad.SqlServer.Doe.Base.SSSqlPlatforms platform = new Quest.Toad.SqlServer.Doe.Base.SSSqlPlatforms(this.Connection);
            // Count queries, non-Azure servers and Azure without the grant all fall back to
            // CommonSql.ListTables, whose Azure text has the join placeholder removed.
            if (countOnly == false && 
                platform.IsAzure == true && HasViewDatabaseStateGrant == true)
            {
                sqlToUse = s_lzListTablesExtendedSql.Value;
            }

            // Sql is reassigned on every call, so any choice made by an earlier call never carries
            // over.
            this.Sql = sqlToUse ?? CommonSql.ListTables;

            // An explicit filter is kept as given. The system-object filter applies only when the
            // list is unfiltered and the setting hides system objects.
            if (filterInfo == null || filterInfo.Unfiltered == true)
            {
                if (SqlServerSettings.Instance.ShowSystemObjects == false)
                {
                    SimpleFilterInfo tableValuedFunctionFilterInfo = null;
                    // Major version 9 and later use the catalog-view filter; older servers use the
                    // 2000-style one, matching FilterInfoType.
                    if (this.Connection.Version.Major >= 9)
                    {
                        tableValuedFunctionFilterInfo = new SysObject2005FilterInfo();
                    }
                    else
                    {
                        tableValuedFunctionFilterInfo = new SysObject2KFilterInfo();
                    }

                    tableValuedFunctionFilterInfo.ShowSystemObjects = false;
                    tableValuedFunctionFilterInfo.CriteriaType = FilterCriteriaType.SqlDef;

                    filterInfo = new FixedFilterInfo(tableValuedFunctionFilterInfo);
                }
            }

            return base.CreateAdapter(connection, filterInfo, countOnly);
        }



        public override List<TrlExtraColumn> ExtraColumnsAvailable
        {
            get
            {
                // The extra-column expressions refer to aliases in the list queries: obj, eprop,
                // idx and stat, and on Azure f and ps.
                List<TrlExtraColumn> list = base.ExtraColumnsAvailable;
                if (this.Connection.Version.Major >= 9)
                {
                    list.Add(new SimpleExtraColumn(Global.GetString(typeof(TableListTrl), "Creation Date"), "obj.create_date", false));
                    list.Add(new SimpleExtraColumn(Global.GetString(typeof(TableListTrl), "Modification Date"), "obj.modify_date", false));

                    list.Add(new SimpleExtraColumn(Global.GetString(typeof(TableListTrl), "Columns"), "(select count(name) from sys.columns cols where cols.[object_id] = obj.[object_id]) as [ColumnCount]", false));
                    if (Common.Utils.IsAzure(this.Connection) == false)
                    {
                        list.Add(new SimpleExtraColumn(Global.GetString(typeof(TableListTrl), "MS_Description"), "ISNULL(eprop.[value], '')", false));
                        // Summing rows over partitions with index_id < 2 counts every row once,
                        // whether the table is partitioned or not.
                        list.Add(new SimpleExtraColumn(Global.GetString(typeof(TableListTrl), "Row Count"), "ISNULL((SELECT SUM(spart.rows) FROM sys.partitions spart WHERE spart.object_id = obj.object_id AND spart.index_id < 2), 0)", true));
                        // @IndexUsageStatsPermission must be supplied by the query text; when it
                        // is not 1, the column yields null instead of reading the DMV.
                        list.Add(new SimpleExtraColumn(Global.GetString(typeof(TableListTrl), "Last Updated"),
                        "CASE WHEN @IndexUsageStatsPermission= 1 THEN (SELECT stat.last_user_update from sys.dm_db_index_usage_stats stat \r\n        where stat.[object_id] = idx.[object_id] and stat.index_id = idx.index_id and stat.database_id = DB_ID() )\r\n        ELSE null end as [Last Updated]"
                        , false)); 
                    }
                    else
                    {
                        list.Add(new Quest.Toad.Gui.Dialogs.NotesExtraColumn(Global.GetString(typeof(TableListTrl), "Notes"), string.Empty, false, string.Empty));

                        list.Add(new SimpleExtraColumn(Global.GetString(typeof(TableListTrl), "Federation"), "f.[name] as fedname", false));
                        // Without the grant, ps is not joined, so a constant text is shown in its
                        // place.
                        if (this.HasViewDatabaseStateGrant == true)
                        {
                            list.Add(new SimpleExtraColumn(Global.GetString(typeof(TableListTrl), "Row Count"), "ISNULL(ps.row_count, 0)", true));
                        }
                        else
                        {
                            list.Add(new SimpleExtraColumn(Global.GetString(typeof(TableListTrl), "Row Count"), "'no permission'", true));    
                        }
                    }
                }
                else
                {
                    // Servers below major version 9 use the crdate and rowcnt columns of the older
                    // system tables.
                    list.Add(new SimpleExtraColumn(Global.GetString(typeof(TableListTrl), "Creation Date"), "crdate", false));
                    list.Add(new SimpleExtraColumn(Global.GetString(typeof(TableListTrl), "Row Count"), "ISNULL(stat.rowcnt, 0)", true));
                }
                return list;
            }
        }


        /// <summary>
        /// Reads by ordinal: 0 name, 1 owner, 2 type code, 3 file-table flag, 4 partitioned flag.
        /// Every list query must keep this column order.
        /// </summary>
        protected override ITrl CreateTrl(FastRow row)
        {
            TrlParser parser = new TrlParser(this);
            parser.DatabaseObject = (string)row[0];
            parser.Extra = new string[] { string.Empty, (string)row[1] };

            TableTrlData tableTrlData = new TableTrlData(Connection);
            tableTrlData.IsPartitionedTable = DoeUtils.ReadSqlBooleanField(row, 4);
            // A type code starting with "S" marks a system table. A null value in this column
            // throws on the cast.
            tableTrlData.IsSystemTable = ((string)row[2]).StartsWith("S");

            // Either a bool or an int is accepted, with a default of 0; any value above zero means
            // a file table.
            int isFile = DoeUtils.ReadBoolOrIntField(row, 3, 0);
            tableTrlData.IsFileTable = isFile > 0;

            TableTrl trl = new TableTrl(parser, Connection, tableTrlData); 
            trl.SystemObject = tableTrlData.IsSystemTable;
            return trl;
        }


        public override Type FilterInfoType
        {
            get
            {
                if (this.Connection.Version.Major >= 9)
                {
                    return typeof(SysObject2005FilterInfo);
                }
                return typeof(SysObject2KFilterInfo);
            }
        }

        #region ITrlHelpTopic Members

        public string HelpTopic
        {
            get
            {
                return @"Tables\Tables.htm";
            }
        }

        public string HelpFile
        {
            get { return "TS20.chm"; }
        }

        #endregion

        #region ITrlHasColumnList Members

        public bool HasColumnList
        {
            get
            {
                return true;
            }
        }

        #endregion

        /// <summary>
        /// Gets a value indicating whether the trl has a source attribute.
        /// </summary>
        public bool Sources
        {
            get { return true; }
        }

        /// <summary>
        /// Returns a trl part name used to create a link to subobjects in the tree.
        /// </summary>
        public string DeeperTrlLocation
        {
            get
            {
                return "TRIGGERS";
            }
        }


        #region ITrlImages Members

        public string Caption
        {
            get
            {
                return Global.GetString(typeof(TableListTrl), "Table Triggers");
            }
        }

        public int ImageIndex
        {
            get
            {
                return 111;
            }
        }

        public int SelectedImageIndex
        {
            get
            {
                return ImageIndex;
            }
        }

        public int StateImageIndex
        {
            get
            {
                return -1;
            }
        }

        #endregion

        public static void Init()
        {
            Quest.Toad.Db.CommonSql.ListTables.Add(Stmts.TableList2K,    "SqlServer", "8.0");
            Quest.Toad.Db.CommonSql.ListTables.Add(Stmts.TableList2005,  "SqlServer", "9.0");
            Quest.Toad.Db.CommonSql.ListTables.Add(Stmts.TableList2012,  "SqlServer", "11.0");
            Quest.Toad.Db.CommonSql.ListTables.Add(Stmts.AzureTableList1_0.Replace("{{HasViewDatabaseState}}", string.Empty), "SqlAzure", "10.25");
        }

        /// <summary>
        /// Gets a value indicating whether the VIEW DATABASE STATE permission is granted on the database.
        /// </summary>
        private bool HasViewDatabaseStateGrant
        {
            // Queried on each access, and CreateAdapter and ExtraColumnsAvailable both read it.
            get { return Quest.Toad.SqlServer.Trl.Databases.DatabaseAccessVerifyTrl.HasViewDatabaseState(this.Connection, this.Parser.Schema); }
        }

        /// <summary>
        /// Returns <see cref="TableListTrl"/> instance for the specified database
        /// and connection.
        /// </summary>
        /// <param name="conn">Connection object for which to return TRL.</param>
        /// <param name="database">Database name for which to return TRL.</param>
        public static TableListTrl GetTableListTrl(IConnection conn, string database)
        {
            var p = new Quest.Toad.Trl.TrlParser(conn.TypeTrl) { Type = "TABLE", Schema = database };
            return new TableListTrl(p.Trl, conn);
        }        
        /// <summary>
        /// The schema argument is not used, so this gives the same location as the two-argument
        /// overload.
        /// </summary>
        public static TableListTrl GetTableListTrl(IConnection conn, string database, string schema)
        {
            var p = new Quest.Toad.Trl.TrlParser(conn.TypeTrl) { Type = "TABLE", Schema = database };
            return new TableListTrl(p.Trl, conn);

        }    

        /// <summary>
        /// Return the delegate method that is called when management studio queries for
        /// dependent items of the item in trl tree.
        /// </summary>
        public Func<ITrlParser, object, object> PrerequisiteCall
        {
            get
            {
                return OnPrerequisiteCall;
            }
        }

        /// <summary>
        /// The method that is called when management studio queries for the
        /// dependent items.
        /// </summary>
        /// <param name="itrlParser">The item for which the dependencies are called</param>
        /// <param name="oParametersUnused">Not used.</param>
        /// <remarks>
        /// Implment the method if the trl item has some dependencies which are
        /// needed to be shown in the Management studio "Prerequisites" folder
        /// </remarks>
        private object OnPrerequisiteCall(ITrlParser itrlParser, object oParametersUnused)
        {
            // Only this list's own location is accepted; any other parser throws.
            if (this.Parser.Equals(itrlParser) == false)
            {
                throw new ArgumentException(string.Format("The caller expects other TRL with location: '{0}'", itrlParser.ToString()));
            }

            Quest.Toad.SqlServer.Doe.Base.SSSqlPlatforms platform = new Quest.Toad.SqlServer.Doe.Base.SSSqlPlatforms(this.Connection);
            Quest.Toad.SqlServer.Trl.Databases.DatabaseAccessVerifyTrl trl = Quest.Toad.SqlServer.Trl.Databases.DatabaseAccessVerifyTrl.GetTrl(this.Connection, this.Parser.Schema);
            trl.BackgroundProcessing = true;
            FastTable fastTable;
            // Runs the permission query in the background to fill its table. The outcome is not
            // used, and the method always returns null.
            bool executed = trl.TryGetFastTableFilled(out fastTable);

            return null;
        }
    }
}
