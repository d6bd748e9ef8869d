/*
 * Represents one SQL Server or Azure SQL table as a browsable node. It gives the node's child
 * tabs, icon, tooltip text, relations to other tables, dependencies, a drop script and the table's
 * MS_Description note. Facts about the table (system, partitioned, file table) are either supplied
 * through a TableTrlData at construction or read by GenerateData with the static query that Init
 * registers; IsPartitioned, IsFileTable, the icon, the tooltip and Clone all read that cached
 * data. Init must run before GenerateData is used. Version and connection-type checks decide which
 * tabs, query columns and script parts apply.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Processing;
using Quest.Toad.Util;
using Quest.Toad.Cache;
using Quest.Toad.Controls;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;

namespace Quest.Toad.SqlServer.Trl.Tables
{
    public sealed class TableTrl : LhsSqlObjectInSchemaTrl, ITrlRelation, ITrlColumnList, ITrl, ICloneable, ITrlDrop, ITrlDependencies, ITrlExtraNotes
    {
        /// <summary>
        /// Icon index for file tables; GetImageIndex picks it before any partition check, so a file
        /// table never gets the partitioned icon.
        /// </summary>
        const int FileTableImageIndex = 782;
        /// <summary>
        /// Overlay index combined with BaseTableImageIndex through CompositeImageManager for
        /// partitioned tables.
        /// </summary>
        const int PartitionedImageIndex = 622;
        const int BaseTableImageIndex = 111;

        /// <summary>
        /// Returns schema, table name and constraint name of every foreign key whose referenced
        /// table matches :Name in schema :Owner. It switches to :DatabaseName first. GetDropSql
        /// passes Parser.Schema, Name and owner in that order. COLLATE database_default makes the
        /// name comparisons follow the database collation rather than the server default.
        /// </summary>
        const string ReferencingForeignKeysSql =
            "USE {{Quote(:DatabaseName)}}; select distinct rfs.[name], rf.[name], fo.[name]\r\n" +
            "                              FROM sys.foreign_key_columns fkc INNER JOIN sys.foreign_keys fo ON fkc.constraint_object_id = fo.object_id\r\n" +
            "                              INNER JOIN sys.objects ro ON fkc.referenced_object_id = ro.object_id AND ro.name COLLATE database_default = :Name COLLATE database_default\r\n" +
            "                              INNER JOIN sys.schemas rs ON rs.schema_id = ro.schema_id AND rs.name COLLATE database_default = :Owner COLLATE database_default\r\n" +
            "                              INNER JOIN sys.objects rf ON fkc.parent_object_id = rf.object_id\r\n" +
            "                              INNER JOIN sys.schemas rfs ON rf.schema_id = rfs.schema_id";

        /// <summary>
        /// Shared by every instance and filled by Init; GenerateData fails if Init has not run.
        /// </summary>
        static Sql tableSql;
        /// <summary>
        /// Set from Parser.DatabaseObject in the constructors, the same value as Name.
        /// </summary>
        string tableName;
        /// <summary>
        /// Holds Parser.Schema, which in this hierarchy is the database name; the SQL schema sits
        /// in Parser.Extra[1].
        /// </summary>
        string dbName;

        public string TableOwner
        {
            get { return owner; }
        }

        public string TableName { get { return tableName; } }
        public string DbName { get { return dbName; } }

        /// <summary>
        /// Registers one query for each server type and version pair. GenerateData later asks
        /// tableSql.String(Connection) for the text that suits the current connection. Reading
        /// reader[2] as the file-table flag is only done for non-Azure servers at major version 11
        /// or above, matching the query registered for "11.0".
        /// </summary>
        new public static void Init()
        {
            // I want a separate query in order that the extra data query can be called independedly.
            tableSql = new Sql(typeof(TableTrl), "TableData", "Get additional table data",
                Toad.SqlServer.Query.Tables.Table2K,
                "SqlServer", "8.0");
            tableSql.Add(Toad.SqlServer.Query.Tables.Table2005, "SqlServer", "9.0");
            tableSql.Add(Toad.SqlServer.Query.Tables.Table2012, "SqlServer", "11.0");
            tableSql.Add(Toad.SqlServer.Query.Tables.AzureTable1_0, "SqlAzure", "10.25");
        }

        public TableTrl(string trl, IConnection conn) :
            base(trl, conn)
        {
            // Parser.Schema is the database and DatabaseObject the table, so a location built by
            // GetTableTrlLocation(conn, "Sales", "dbo", "Orders") gives Name "Orders" and dbName
            // "Sales".
            tableName = Name = Parser.DatabaseObject;
            dbName = Parser.Schema;
            SystemFolder = Global.GetString(typeof(TableTrl), "System Tables");
        }

        public TableTrl(string trl, IConnection conn, TableTrlData tableTrlData) :
            this(trl, conn)
        {
            // SystemObject is set from the supplied data and the data is cached, so this node does
            // not need to run tableSql to know its flags.
            SystemObject = tableTrlData.IsSystemTable;

            CacheData(tableTrlData);
        }

        public TableTrl(ITrlParser parser, IConnection conn) :
            base(parser, conn)
        {
            tableName = Name = Parser.DatabaseObject;
            dbName = Parser.Schema;
            SystemFolder = Global.GetString(typeof(TableTrl), "System Tables");
        }
        public TableTrl(ITrlParser parser, IConnection conn, TableTrlData tableTrlData)
            : this(parser, conn)
        {
            // Same as the string-based overload, but the location comes from an already parsed
            // TRL; Clone uses this path to copy flags.
            SystemObject = tableTrlData.IsSystemTable;
            CacheData(tableTrlData);
        }

        /// <summary>
        /// Override to include the Partitions Tab
        /// </summary>
        /// <returns></returns>
        public override TrlCollection GetTrls()
        {
            // Routes straight to GetListOfTrls so the partitions tab it may add is included.
            return GetListOfTrls();
        }

        /// <summary>
        /// Builds the child tabs in display order; each child's location is this table's location
        /// plus a fixed suffix. Example: on SQL Server 2000 (major 8) the node gets RELATIONSHIPS,
        /// REFERENCEDBY and CHECKCONSTRAINTS instead of CONSTRAINTS and no PARTITIONS. On Azure
        /// STATISTICS, PARTITIONS, FULLDEPENDENCES and EXTENDEDPROPERTIES are all left out.
        /// </summary>
        protected override TrlCollection GetListOfTrls()
        {
            TrlCollection list = new TrlCollection();

            String location = Location;

            list.Add(new TablePropertiesTrl(location + "/PROPERTIES", Connection));
            list.Add(new TableColumnTrl(location + "/COLUMNS", Connection));
            list.Add(new TableDataTrl(location + "/DATA", Connection));
            if (Connection.Type == "SqlServer")
            {
                list.Add(new TableStatisticsTrl(location + "/STATISTICS", Connection));
            }
            list.Add(new TableIndexesTrl(location + "/INDEXES", Connection));
            if (Connection.Version.Major >= 9)
            {
                list.Add(new TableConstraintsTrl(location + "/CONSTRAINTS", Connection));
            }
            else
            {
                list.Add(new TableRelationshipsTrl(location + "/RELATIONSHIPS", Connection));
                list.Add(new TableReferencedByTrl(location + "/REFERENCEDBY", Connection));
                list.Add(new TableCheckConstraintsTrl(location + "/CHECKCONSTRAINTS", Connection));
            }
            list.Add(new TableTriggersTrl(location + "/TRIGGERS", Connection));
            if (Connection.Type == "SqlServer")
            {
                // IsFileTable reads cached table data, so building this list can trigger
                // GenerateData on a SQL Server 2005 or later connection.
                if ((Connection.Version.Major >= 9) && (!this.IsFileTable))
                {
                    list.Add(new TablePartitionsTrl(location + "/PARTITIONS", Connection));
                }
                list.Add(new TableDependencyTrl(location + "/FULLDEPENDENCES", Connection));
            }
            list.Add(new TableGrantsTrl(location + "/GRANTS", Connection));
            if (Connection.Type == "SqlServer")
            {
                list.Add(new TableExtendedPropertiesTrl(location + "/EXTENDEDPROPERTIES", Connection));
            }
            list.Add(new TableObjectScriptTrl(location + "/SCRIPT", Connection));

            return list;
        }

        /// <summary>
        /// Trl to get the dependences uses.
        /// </summary>
        public ObjDependencyTrl DependUsesTrl
        {
            get
            {
                // Each access builds a new ObjDependencyTrl; nothing is kept between calls.
                string Keyword = "TS20.chm";
                string HelpFile = @"Tables\Tables.htm";
                return new ObjDependencyTrl(Location + "/DEPUSES", Connection, ObjDependency.Table, Keyword, HelpFile);
            }
        }

        /// <summary>
        /// Trl to get the dependences used by.
        /// </summary>
        public ObjDependencyTrl DependUsedByTrl
        {
            get
            {
                string Keyword = "TS20.chm";
                string HelpFile = @"Tables\Tables.htm";
                return new ObjDependencyTrl(Location + "/DEPUSEDBY", Connection, ObjDependency.Table, Keyword, HelpFile);
            }
        }

        #region SqlTrl overrides
        /// <summary>
        /// Wraps the TableTrlData returned by GenerateData in a TableCache tied to this node.
        /// </summary>
        protected override object EncapsulateData(object data)
        {
            return new TableCache(this, data);
        }

        /// <summary>
        /// File table wins over partitioned; a table that is neither gets the plain table icon.
        /// </summary>
        protected override int GetImageIndex()
        {
            if (IsFileTable)
            {
                return FileTableImageIndex;
            }
            else if (IsPartitioned)
            {
                return CompositeImageManager.CompositeImageIndex(PartitionedImageIndex, BaseTableImageIndex);
            }
            else
            {
                return BaseTableImageIndex;
            }
        }

        /// <summary>
        /// Reads the table flags in one row. On Azure it takes a dedicated connection and locks its
        /// sync object so that ChangeSchema and the query run on the same connection without
        /// interleaving. The connection is handed back in finally even if the query throws.
        /// Elsewhere the database name is passed as the first query parameter instead. The first
        /// column is a type code; a value starting with "S" marks a system table. If no row comes
        /// back, all flags keep the defaults of a new TableTrlData.
        /// </summary>
        protected override object GenerateData
        {
            get
            {
                using(Busy busy = new Busy())
                {

                    TableTrlData tableTrlData = new TableTrlData(Connection);

                    if (Connection.Type == "SqlAzure")
                    {
                        IDbConnection dbConnection = Connection.Db();
                        try
                        {
                            // The cast assumes the connection is a Quest.Toad.Db.Connection;
                            // another IConnection implementation fails here with
                            // InvalidCastException.
                            lock (((Quest.Toad.Db.Connection)Connection).SyncObject(dbConnection))
                            {
                                Connection.ChangeSchema(dbConnection, Parser.Schema);
                                using (IDataReader reader = Connection.Query(dbConnection, tableSql.String(Connection), Name, owner))
                                {
                                    if (reader.Read())
                                    {
                                        tableTrlData.IsSystemTable = ((string)reader[0]).StartsWith("S");
                                        tableTrlData.IsPartitionedTable = (bool)reader[1];
                                    }
                                }
                            }
                        }
                        finally
                        {
                            Connection.Release(dbConnection);
                        }
                    }
                    else
                    {
                        using (IDataReader reader = Connection.Query(tableSql.String(Connection), Parser.Schema, Name, owner))
                        {
                            if (reader.Read())
                            {

                                tableTrlData.IsSystemTable = ((string)reader[0]).StartsWith("S");
                                tableTrlData.IsPartitionedTable = (bool)reader[1];
                                // The third column is only read where the query for SQL Server
                                // 2012 and later is expected. ReadBoolOrIntField accepts either a
                                // bit or an integer and falls back to 0, so any positive value
                                // marks a file table.
                                if (!Utils.IsAzure(Connection) && (Connection.Version.Major >= 11))
                                {
                                    int i = DoeUtils.ReadBoolOrIntField(reader[2], 0);
                                    tableTrlData.IsFileTable = (i>0);
                                }
                            }
                        }
                    }

                    // Also updates this node so that the system-table folder placement follows the
                    // data read.
                    SystemObject = tableTrlData.IsSystemTable;
                    return tableTrlData;
                }
            }
        }

        /// <summary>
        /// The script source is obtained through TableObjectScriptTrl's factory for this location
        /// rather than built here.
        /// </summary>
        protected override ITrlSourceAsynchronous CreateTrlSource()
        {
            TableObjectScriptTrl tblTrl = TableObjectScriptTrl.GetTableObjectScriptTrl(this.Location, this.Connection);
            return tblTrl;
        }

        #endregion

        /// <summary>
        /// Casting Data assumes it holds a TableTrlData, as produced by GenerateData or CacheData.
        /// </summary>
        TableTrlData InternalData { get { return (TableTrlData)Data; } }

        #region ITrl Members

        public override string Description
        {
            get
            {
                // Produces "Table <database>.<schema>.<table>", with the word "Table" and the
                // pattern passed through localization.
                return Strings.GetLocalizedName("{0} {1}.{2}.{3}", Strings.GetLocalizedName("Table"), Parser.Schema, Parser.Extra[1], Parser.DatabaseObject);
            }

            // The setter is empty, so the description is always computed from the parser.
            set { }
        }

        #endregion

        #region ITrlRelation Members

        /// <summary>
        /// Builds one TrlRelation for each foreign key in other tables that references this table,
        /// pairing this table's key columns with the other table's foreign key columns. Rows are
        /// grouped by FKName only while equal names are adjacent, compared without case. Example:
        /// rows FK_A, FK_A, FK_B give two relations, the first with two column pairs. The relation
        /// for a group is emitted when the name changes, and the last group after the loop. The
        /// result, including an empty array, is cached and reused.
        /// </summary>
        public TrlRelation[] GetReferedTo()
        {
            if (HasCachedReferedTo) return CachedReferedTo;
            ArrayList trlRelationList = new ArrayList();
            TableReferencedByTrl trl = new TableReferencedByTrl(Location + "/REFERENCEDBY", Connection);
            if (trl != null && trl.FastTable != null && trl.FastTable.Rows.Count > 0)
            {
                TrlCollection thisTrlCollection = new TrlCollection();
                TrlCollection otherTrlCollection = new TrlCollection();
                string thisConstraint = string.Empty;
                string otherLocation = string.Empty;
                Quest.FastData.FastTable table = trl.FastTable;
                // Seeding currentConstraint with the first row's name keeps the loop from emitting
                // an empty relation on the first row.
                string currentConstraint = (string)table.Rows[0]["FKName"];

                foreach (Quest.FastData.FastRow row in table)
                {
                    thisConstraint = (string)row["FKName"];
                    if (!thisConstraint.Equals(currentConstraint, StringComparison.CurrentCultureIgnoreCase))
                    {

                        // otherLocation still points to the previous row's table at this moment,
                        // which is the table of the group being closed.
                        trlRelationList.Add(new TrlRelation(
                            currentConstraint,
                            this,
                            thisTrlCollection.ToArray(),
                            new TableTrl(otherLocation, Connection),
                            otherTrlCollection.ToArray()));
                        thisTrlCollection.Clear();
                        otherTrlCollection.Clear();
                        currentConstraint = thisConstraint;
                    }

                    thisTrlCollection.Add(new BaseTrl(Location + "/COLUMNS/" + TrlParser.Encode((string)row["PKTableColumnName"]), Connection));

                    // Starts from this table's parser and swaps in the referencing table's
                    // database, schema and name, so server and connection parts stay the same.
                    TrlParser parser = new TrlParser(this);
                    parser.Extra[1] = (string)row["FKTableSchema"];
                    parser.DatabaseObject = (string)row["FKTableName"];
                    parser.Schema = (string)row["FKTableQualifier"];
                    otherLocation = parser.ToString();
                    otherTrlCollection.Add(new BaseTrl(otherLocation + "/COLUMNS/" + TrlParser.Encode((string)row["FKTableColumnName"])));
                }

                if (thisTrlCollection.Count > 0)
                {
                    // After the loop thisConstraint equals the last group's name, so it labels the
                    // final relation.
                    trlRelationList.Add(new TrlRelation(
                        thisConstraint,
                        this,
                        thisTrlCollection.ToArray(),
                        new TableTrl(otherLocation, Connection),
                        otherTrlCollection.ToArray()));
                }
            }

            TrlRelation[] relation = (TrlRelation[])trlRelationList.ToArray(typeof(TrlRelation));
            CachedReferedTo = relation;
            return relation;
        }

        /// <summary>
        /// Mirror of GetReferedTo built from the RELATIONSHIPS data: this table is the referencing
        /// side and the other table the referenced one. The argument order to TrlRelation is
        /// swapped accordingly, with the other table and its key columns first. It has the same
        /// adjacency-based grouping and caching.
        /// </summary>
        public TrlRelation[] GetReferedBy()
        {
            if (HasCachedReferedBy) return CachedReferedBy;
            ArrayList trlRelationList = new ArrayList();
            TableRelationshipsTrl trl = new TableRelationshipsTrl(Location + "/RELATIONSHIPS", Connection);
            if (trl != null && trl.FastTable != null && trl.FastTable.Rows.Count > 0)
            {
                TrlCollection thisTrlCollection = new TrlCollection();
                TrlCollection otherTrlCollection = new TrlCollection();
                string thisConstraint = string.Empty;
                string otherLocation = string.Empty;
                Quest.FastData.FastTable table = trl.FastTable;
                string currentConstraint = (string)table.Rows[0]["FKName"];

                foreach (Quest.FastData.FastRow row in table)
                {
                    thisConstraint = (string)row["FKName"];
                    if (!thisConstraint.Equals(currentConstraint, StringComparison.CurrentCultureIgnoreCase))
                    {

                        trlRelationList.Add(new TrlRelation(
                            currentConstraint,
                            new TableTrl(otherLocation, Connection),
                            otherTrlCollection.ToArray(),
                            this,
                            thisTrlCollection.ToArray()));
                        thisTrlCollection.Clear();
                        otherTrlCollection.Clear();
                        currentConstraint = thisConstraint;
                    }

                    thisTrlCollection.Add(new BaseTrl(Location + "/COLUMNS/" + TrlParser.Encode((string)row["FKTableColumnName"]), Connection));

                    TrlParser parser = new TrlParser(this);
                    parser.Extra[1] = (string)row["PKTableSchema"];
                    parser.DatabaseObject = (string)row["PKTableName"];
                    parser.Schema = (string)row["PKTableQualifier"];
                    otherLocation = parser.ToString();
                    otherTrlCollection.Add(new BaseTrl(otherLocation + "/COLUMNS/" + TrlParser.Encode((string)row["PKTableColumnName"])));
                }

                if (thisTrlCollection.Count > 0)
                {
                    trlRelationList.Add(new TrlRelation(
                        thisConstraint,
                        new TableTrl(otherLocation, Connection),
                        otherTrlCollection.ToArray(),
                        this,
                        thisTrlCollection.ToArray()));
                }
            }

            TrlRelation[] relation = (TrlRelation[])trlRelationList.ToArray(typeof(TrlRelation));
            CachedReferedBy = relation;
            return relation;
        }
        #endregion

        #region ITrlColumn Members

        /// <summary>
        /// Column nodes come from a fresh TableColumnTrl on each call.
        /// </summary>
        public TrlCollection GetColumnTrls()
        {
            return new TableColumnTrl(Location + "/" + "COLUMNS", Connection).GetTrls();
        }

        #endregion

        #region ICloneable Members
        /// <summary>
        /// If the live cache holds data for this node, the three flags are copied into a new
        /// TableTrlData so the copy needs no query. The cache is locked by FindAndLockCache and
        /// released in finally. Otherwise, or when the cache has no data, a plain node is built
        /// from the location and will query when its data is needed.
        /// </summary>
        object ICloneable.Clone()
        {
            TableTrl ret = null;
            ILiveCache cache = Quest.Toad.Cache.LiveCache.FindAndLockCache(this);
            if (cache != null)
            {
                try
                {
                    if (cache.Data != null)
                    {
                        TableTrlData data = new TableTrlData(Connection);
                        data.IsPartitionedTable = this.InternalData.IsPartitionedTable;
                        data.IsSystemTable = this.InternalData.IsSystemTable;
                        data.IsFileTable = this.InternalData.IsFileTable;
                        ret = new TableTrl(this.Parser, this.Connection, data);
                        ret.SystemObject = this.SystemObject;
                    }
                }
                finally
                {
                    cache.Release();
                }
            }
            if (ret == null)
            {
                ret = new TableTrl(this.Location, this.Connection); 
            }
            return ret;
        }

        #endregion

        #region ITrlDrop Members

        string ITrlDrop.GetDropSql(object options)
        {
            StringBuilder dropScript = new StringBuilder();

            ScriptOptions scriptOptions = options as ScriptOptions;

            String dropTableStatement;
            if ((scriptOptions != null) && (scriptOptions.SchemaQualifyEnabled ==false))
            {
                dropTableStatement = string.Format("DROP TABLE {0};", ScriptUtils.EncloseInSquareBrackets(Parser.DatabaseObject));
            }
            else
            {
                dropTableStatement = string.Format("DROP TABLE {0}.{1};", ScriptUtils.EncloseInSquareBrackets(Parser.Extra[1]), 
                                                            ScriptUtils.EncloseInSquareBrackets(Parser.DatabaseObject));
            }

            if (Connection.Type != "SqlServer")
            {
                return dropTableStatement;
            }

            ITrlDependencies trlDependencies = this;
            bool referencedByTables = false;
            // The dependency list is only used as a cheap test before running the foreign key
            // query; the first table entry is enough.
            foreach (ITrl dependEntry in trlDependencies.GetDependUsedBy())
            {
                if (dependEntry.Parser.Type == "TABLE")
                {
                    referencedByTables = true;
                    break;
                }
            }

            int droppedConstraints = 0;
            if (referencedByTables)
            {
                try
                {
                    using (IDataReader reader = Connection.Query(ReferencingForeignKeysSql, Parser.Schema, Name, owner))
                    {
                        while (reader.Read())
                        {
                            if (droppedConstraints == 0)
                            {
                                // The explanatory comment is written once, before the first
                                // constraint.
                                dropScript.AppendLine("/* Drop constraints script is generated to allow dropping of the table */");
                            }
                            droppedConstraints++;

                            string fkTableSchema = ScriptUtils.EncloseInSquareBrackets(reader[0].ToString());
                            string fkTableName = ScriptUtils.EncloseInSquareBrackets(reader[1].ToString());
                            string fkName = ScriptUtils.EncloseInSquareBrackets(reader[2].ToString());

                            // The bracketed names are embedded inside a string literal here, so
                            // single quotes are doubled to keep the literal intact.
                            dropScript.AppendLine(string.Format("IF (OBJECT_ID('{0}.{1}') IS NOT NULL)", fkTableSchema.Replace("'", "''"), fkName.Replace("'", "''")));
                            dropScript.AppendLine(string.Format("  ALTER TABLE {0}.{1} ", fkTableSchema, fkTableName));
                            dropScript.AppendLine(string.Format("    DROP CONSTRAINT {0};", fkName));
                        }
                    }

                    // Names are quote-escaped because they go into the transaction name and mark
                    // description literals. The block is inserted at position 0 so it comes before
                    // the constraint drops already appended.
                    if (droppedConstraints > 1)
                    {
                        /*keep tracking errors and ROLLBACK if there is an error, otherwise COMMIT*/
                        string tableSchema = Parser.Extra[1] == null ? null : Parser.Extra[1].Replace("'", "''");
                        string table = Parser.DatabaseObject == null ? null : Parser.DatabaseObject.Replace("'", "''");

                        StringBuilder transactionScript = new StringBuilder();
                        transactionScript.AppendLine("DECLARE @TRAN NVARCHAR(MAX);");
                        transactionScript.AppendLine(
                            String.Format("SET @TRAN = 'Drop_Of_Table_{0}.{1}';",
                                            tableSchema,
                                            table));
                        transactionScript.AppendLine(
                            String.Format("BEGIN TRANSACTION @TRAN WITH MARK N'Dropping Table {0}.{1}';",
                                            tableSchema,
                                            table));
                        dropScript.Insert(0, transactionScript.ToString());
                        dropScript.AppendLine();
                        dropScript.AppendLine("/* Dropping the table */");
                    }
                }
                catch
                {
                }
            }

            // The table drop comes after the constraint drops, since a table still referenced by a
            // foreign key cannot be dropped.
            dropScript.Append(dropTableStatement);

            // Same condition as the BEGIN block above, so a transaction is only closed when it was
            // opened.
            if (droppedConstraints > 1)
            {
                dropScript.AppendLine();
                dropScript.AppendLine();
                dropScript.AppendLine("IF (@@ERROR <> 0)");
                dropScript.AppendLine("  ROLLBACK TRAN @TRAN;");
                dropScript.AppendLine("ELSE");
                dropScript.AppendLine("  COMMIT TRANSACTION @TRAN;");
            }

            return dropScript.ToString();
        }

        /// <summary>
        /// Returns null, so a drop never adds extra objects.
        /// </summary>
        public ITrl[] GetDropExtraTrls(object options)
        {
            return null;
        }

        #endregion

        #region ITrlDependencies Members

        /// <summary>
        /// Both dependency lists delegate to a new ObjDependencyTrl each call; GetDropSql relies on
        /// GetDependUsedBy.
        /// </summary>
        public TrlCollection GetDependUses()
        {
            return DependUsesTrl.GetDependences();
        }



        public TrlCollection GetDependUsedBy()
        {
            return DependUsedByTrl.GetDependences();
        }

        #endregion

        #region ObjectTrl overrides

        /// <summary>
        /// Tooltip-style text: the table name, then one extra line for partitioned and one for file
        /// tables, computed once and cached. On Azure a partitioned table is labelled with the
        /// federated string instead of the partitioned one. Example: a partitioned file table on
        /// SQL Server 2012 gives three lines.
        /// </summary>
        public string Comment
        {
            get
            {
                if (!HasCachedComment)
                {
                    CachedComment = Name;
                    if (IsPartitioned)
                    {
                        if (Utils.IsAzure(Connection))
                        {
                            CachedComment += Environment.NewLine + Global.GetString(typeof(TableTrl), "FEDERATED");
                        }
                        else
                        {
                            CachedComment += Environment.NewLine + Global.GetString(typeof(TableTrl), "PARTITIONED");
                        }
                    }
                    if (IsFileTable)
                    {
                        CachedComment += Environment.NewLine + Global.GetString(typeof(TableTrl), "FILETABLE");
                    }
                }
                return CachedComment;
            }
        }

        #endregion

        #region public methods


        /// <summary>
        /// Starts from the connection's base TRL so the location carries its connection parts, then
        /// fills in the table parts.
        /// </summary>
        public static string GetTableTrlLocation(IConnection conn, string databaseName, string schemaName, string tableName)
        {
            TrlParser parser = new TrlParser(conn.TypeTrl);
            return GetTableTrlLocation(parser, databaseName, schemaName, tableName);
        }

        /// <summary>
        /// Mutates the passed parser. The database goes into Schema, the SQL schema into Extra[1]
        /// with Extra[0] empty, matching how the rest of this class reads Parser.Extra[1] as the
        /// schema.
        /// </summary>
        public static string GetTableTrlLocation(TrlParser trlParserBase, string databaseName, string schemaName, string tableName)
        {
            trlParserBase.Type = "TABLE";
            trlParserBase.Schema = databaseName;
            trlParserBase.DatabaseObject = tableName;
            trlParserBase.Extra = new string[] { string.Empty, schemaName };
            return trlParserBase.Trl;
        }

        /// <summary>
        /// Builds a node without cached data, so its flags are queried on first use.
        /// </summary>
        public static TableTrl GetTableTrl(IConnection conn, string databaseName, string schemaName, string tableName)
        {
            string location = GetTableTrlLocation(conn, databaseName, schemaName, tableName);
            return new TableTrl(location, conn);
        }
        #endregion

        /// <summary>
        /// Returns false for SQL Server 2000 and earlier without touching the cached data, so no
        /// query is run for servers where partitioning does not apply.
        /// </summary>
        public bool IsPartitioned
        {
            get
            {
                if (Connection.Version.Major <= 8)
                {
                    return false;
                }
                return InternalData.IsPartitionedTable;
            }
        }

        /// <summary>
        /// The guard matches GenerateData, which only reads the file-table column for non-Azure
        /// major version 11 and above; elsewhere the flag is never set and no data is loaded.
        /// </summary>
        public bool IsFileTable
        {
            get
            {
                if ((Utils.IsAzure(Connection)) || (Connection.Version.Major < 11))
                {
                    return false;
                }
                return InternalData.IsFileTable;
            }
        }

        #region ITrlExtraNotes Members

        /// <summary>
        /// Loads the table's extended properties and returns the value of the MS_Description one.
        /// When there is none, the Value of a default ExtendedProperty is returned. Parser.Schema
        /// is the database and Parser.Extra[1] the schema in the GetTableInfo call.
        /// </summary>
        public string Read()
        {
            //get extended property statement
            ExtendedPropertiesPL props = new ExtendedPropertiesPL();
            ExtendedProperty notes = new ExtendedProperty (); //default value

            ExtendedPropsObjectInfo extendedPropsTblInfo = ExtendedPropsObjectInfo.GetTableInfo(Connection,
                                                                                    Parser.Schema,
                                                                                    Parser.Extra[1],
                                                                                    Parser.DatabaseObject);
            props.Initialize(EnumActionType.Alter, extendedPropsTblInfo, Connection, false);
            if(props.Properties.Count > 0)
            {
                foreach (ExtendedProperty item in props.Properties)
                {
                    if (item.Name == ConstStrings.SqlPrincipal_MS_Description)
                    {
                        notes = item;
                        break;
                    }
                }
            }
            return notes.Value;
        }

        /// <summary>
        /// Writes the note as the MS_Description extended property. The script first switches to
        /// the table's database, then appends a drop-and-create of the property. The batch
        /// separator is turned off so the script runs as one statement through ScriptEngineHelper.
        /// Any exception recorded in the result is rethrown to the caller.
        /// </summary>
        public void Write(string notes)
        {
            //generate extended property statement
            StringBuilder sb = new StringBuilder();
            ExtendedPropsObjectInfo extendedPropsTblInfo = ExtendedPropsObjectInfo.GetTableInfo(Connection,
                                                                                    Parser.Schema,
                                                                                    Parser.Extra[1],
                                                                                    Parser.DatabaseObject);
            ScriptOptions options = new ScriptOptions();
            options.BatchSeparatorEnabled = false;
            ScriptUtils.GetScriptChangeDB(Parser.Schema, sb, options);
            sb.Append(extendedPropsTblInfo.DropCreateScript(ConstStrings.SqlPrincipal_MS_Description,
                                                        notes,
                                                        Connection));

            //execute ninja
            string ninja = sb.ToString();
            // The script is passed by ref, so the engine may replace the string held in ninja.
            CommandResult result = ScriptEngineHelper.ExecuteStatement(ref ninja,
                                                    (Quest.Toad.Db.Connection)Connection);
            if (result.Exception != null)
            {
                //Throw exception
                throw result.Exception;
            }
        }

        /// <summary>
        /// Produces "MS_Description of &lt;description&gt;", with "of" localized, for the trl
        /// passed in rather than for this node.
        /// </summary>
        public string NotesDescription(ITrl trl)
        {
            return ConstStrings.SqlPrincipal_MS_Description + " " + Global.GetString(typeof(TableTrl), "of") + " " + trl.Description;
        }

        /// <summary>
        /// Notes are offered only on non-Azure connections, though Read and Write do not check this
        /// themselves.
        /// </summary>
        public bool NotesSupported
        {
            get
            {
                if (Connection.Type == "SqlAzure")
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The menu caption is the extended property name itself.
        /// </summary>
        public string NotesMenuCaption
        {
            get
            {
                return ConstStrings.SqlPrincipal_MS_Description;
            }
        }

        #endregion

    }
}
