/*
 * Represents one index as a node in the object tree, addressed by a TRL whose Schema holds the
 * database, Extra[1] the table owner, Extra[2] the table and DatabaseObject the index name. Index
 * metadata comes either from the version-specific query run by GenerateData or from an
 * IndexTrlData passed to the constructor, and the properties read it through InternalData. From
 * that data the class picks a composite tree icon and builds child nodes for columns, spatial
 * details, extended properties and script. It also emits DROP statements for the connected server
 * version and reads and writes the description extended property as notes. Init must run before
 * GenerateData so the static query exists.
 */
namespace Quest.Toad.SqlServer.Trl.Indexes {
    using System;
    using System.Data;
    using System.ComponentModel;
    using System.Drawing.Imaging;
    using System.Data.SqlClient;
    using System.Data.SqlTypes;
    using System.Text;

    using Quest.FastData;

    using Quest.Toad;
    using Quest.Toad.Db;
    using Quest.Toad.Util;
    using Quest.Toad.Cache;
    using Quest.Toad.Trl;
    using Quest.Toad.Controls;
    using Quest.Toad.Processing;

    using Quest.Toad.SqlServer.Query;
    using Quest.Toad.SqlServer.Common;
    using Quest.Toad.SqlServer.Doe.Common;
    using Quest.Toad.SqlServer.LiveCache;
    using Quest.Toad.SqlServer.Trl.ExtendedProperties;

    using Quest.Toad.SqlServer.Doe.Base;
    using Quest.Toad.SqlServer.Doe.Utils;
    using Quest.Toad.SqlServer.Doe.Indexes;
    using Quest.Toad.SqlServer.Trl.Tables;
    using Quest.Toad.SqlServer.Doe.Triggers;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;

    /// <summary>
    /// Provides trl for SQL Server Index
    /// </summary>
    public sealed class IndexTrl : LhsObjectInSchemaTrl, ITrlColumnList, ITrlSource, ITrlDrop, ICloneable, ITrlActionOption, ITrlComment, ITrlExtraNotes {

        /// <summary>
        /// Sql of this TRL
        /// </summary>
        private static Sql _indexSql;
            
        /// <summary>
        /// Determines whether need to generate index's data from database or the data
        /// has already been supplied by someone
        /// </summary>
        private bool _hasData = false;

        /// <summary>
        /// A single options object per instance, handed out by ActionOptions for the enable action,
        /// so any settings made on it persist for the life of this TRL.
        /// </summary>
        IndexEnableOptions indexEnableOptions = new IndexEnableOptions();

        /// <summary>
        /// Registers the SQL statements of this TRL
        /// </summary>
        public static void Init()
        {
            // Registers the base query for SQL Server 8.0; the Add calls below attach variants for
            // 9.0, 10.0 and the SqlAzure connection type, and GenerateData obtains the text for
            // the current connection through _indexSql.String(Connection).
            _indexSql = new Sql(typeof(IndexTrl), "IndexSql", "Get additional information about index",
                Quest.Toad.SqlServer.Query.Indexes.Index2K, "SqlServer", "8.0");
            _indexSql.Add(Quest.Toad.SqlServer.Query.Indexes.Index2005, "SqlServer", "9.0");
            _indexSql.Add(Quest.Toad.SqlServer.Query.Indexes.Index2008, "SqlServer", "10.0");
            _indexSql.Add(Quest.Toad.SqlServer.Query.Indexes.AzureIndex1_0, "SqlAzure", "10.25");
        }

        /// <summary>
        /// Create an instance of IndexTrl
        /// </summary>
        /// <param name="trl">string represents IndexTrl as URL</param>
        /// <param name="conn">database connection</param>
        public IndexTrl(string trl, IConnection conn) : base(trl, conn)
        {
            // The node's name is the bare index name; owner and table stay in Parser.Extra.
            Name = Parser.DatabaseObject;
        }

        /// <summary>
        /// Create an instance of IndexTrl
        /// </summary>
        /// <param name="trl"> string represents IndexTrl as URL </param>
        /// <param name="conn"> database connection </param>
        /// <param name="data"> additional data for caching </param>
        public IndexTrl(string trl, IConnection conn, IndexTrlData data) : this(trl, conn){
            // Stores the supplied data through CacheData at construction, before anything is
            // queried.
            CacheData(data);
            // Tells GetListOfTrls that IsSpatialIndex can be trusted, so the spatial child is
            // added only for spatial indexes.
            _hasData = true;
        }

        /// <summary>
        /// Get description of the object
        /// </summary>
        public override string Description {
            // Formats "{0} {1}.{2}.{3}" with the localized word for index, the database, the owner
            // and the index name; the table name (Extra[2]) is not included. For example, database
            // Sales, owner dbo and index IX_A give "Index Sales.dbo.IX_A".
            get { return Strings.GetLocalizedName("{0} {1}.{2}.{3}"
                       , Strings.GetLocalizedName("Index"), Parser.Schema, Parser.Extra[1], Parser.DatabaseObject
                    ); 
            }
            // Assignments are ignored, so the description is always rebuilt from the TRL parts.
            set { }
        }

        /// <summary>
        /// Get the TRLs that reprenset the object's children
        /// </summary>
        /// <returns>list of child TRLs</returns>
        protected override TrlCollection GetListOfTrls() {
            // Children are added in a fixed order: columns, optional spatial details, extended
            // properties and then the script.
            TrlCollection trls = new TrlCollection();

            TableIndexColumnsTrl columnsTrl = TableIndexColumnsTrl.GetTrl(Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[2], Parser.DatabaseObject);
            trls.Add(columnsTrl);

            // The spatial child is considered only for a major version of 10 or later, or for
            // Azure.
            if ((Connection.Version.Major >= 10) || Utils.IsAzure(Connection))
            {
                // Without supplied data the spatial child is added for every index; with supplied
                // data it is added only when the cached index type is Spatial.
                if ((!_hasData || IsSpatialIndex)){
                    IndexSpatialTrl spatialTrl = IndexSpatialTrl.GetTrl(Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[2], Parser.DatabaseObject);
                    // Passes the spatial type on, which is -1 whenever the read fell back to its
                    // default.
                    spatialTrl.SpatialType = InternalData.SpatialType;
                    trls.Add(spatialTrl);
                }
            }

            // The extended properties child is skipped on Azure connections, which matches
            // NotesSupported.
            if (!Utils.IsAzure(Connection))
            {
                trls.Add( new IndexExtendedPropertiesTrl(Location + "/EXTENDEDPROPERTIES", Connection));
            }

            // Child locations are this node's Location plus a path segment.
            trls.Add(new IndexObjectScriptTrl(Location + "/SCRIPT", Connection));

            return trls;
        }

        protected override int GetImageIndex() {
            // All four inputs come from InternalData, so each call reparses the current data.
            return GetImageIndexByIndexType(InternalData.IndexType, InternalData.SpatialType, IsPartitioned, EnabledIndex);
        }

        /// <summary>
        /// Returns index image by index's type
        /// </summary>
        /// <param name="indexType">index type</param>
        /// <param name="spatialType">spatial type</param>
        /// <param name="isPartitioned">is partitioned</param>
        /// <param name="isEnabled">is enabled</param>
        /// <returns>composite image index</returns>
        public static int GetImageIndexByIndexType(int indexType, int spatialType, bool isPartitioned, bool isEnabled)
        {
            // The colour icon is built first, and a disabled index then gets a black-and-white
            // composite of it.
            int imageIndex = GetColorImageIndexByIndexType(indexType, spatialType, isPartitioned);
            if (!isEnabled)
            {
                return CompositeImageManager.CompositeImageIndex(EnumBWConversionMode.BWNormal, imageIndex);
            }
            return imageIndex;
        }

        /// <summary>
        /// Works in two passes: it picks a base image from the type and the partitioning, and then
        /// composites overlay images onto it. Index types that no branch handles keep 712 and get
        /// no overlay. For example, a partitioned clustered index gets base 622 and then the
        /// composite {622, 712, 111}, while a non-partitioned nonclustered index gets {712, 711}.
        /// </summary>
        private static int GetColorImageIndexByIndexType(int indexType, int spatialType, bool isPartitioned)
        {
            int imageIndex = 712;
            if (indexType == (int)EnumIndexType.Clustered || indexType == (int)EnumIndexType.NonClustered)
            {
                imageIndex = (isPartitioned ? 622 : 712);
            }
            else if (indexType == (int)EnumIndexType.Xml)
            {
                imageIndex = 527;
            }
            else if (indexType == (int)EnumIndexType.Spatial)
            {
                imageIndex = 712;
            }
            else if (indexType == (int)EnumIndexType.ColumnStore)
            {
                imageIndex = 712;
            }

            // The second pass chooses overlays by type. For Clustered and NonClustered,
            // partitioning adds 712 between the base and the type overlay.
            if (indexType == (int)EnumIndexType.Clustered || indexType == (int)EnumIndexType.NonClustered)
            {
                if (isPartitioned)
                {
                    imageIndex = CompositeImageManager.CompositeImageIndex(new int[] {imageIndex , 712, 
                        indexType == (int)EnumIndexType.Clustered ? 111 : 711});
                }
                else
                {
                    imageIndex = CompositeImageManager.CompositeImageIndex(new int[] {imageIndex , 
                        indexType == (int)EnumIndexType.Clustered ? 111 : 711});
                }
            }
            else if (indexType == (int)EnumIndexType.Xml)
            {
                imageIndex = CompositeImageManager.CompositeImageIndex(new int[] {imageIndex , 712});
            }
            else if (indexType == (int)EnumIndexType.Spatial)
            {
                // Geography spatial indexes get overlay 713; every other spatial type, including
                // -1, gets 714.
                imageIndex = CompositeImageManager.CompositeImageIndex(new int[] {imageIndex
                    , spatialType == (int)EnumSpatialIndexType.Geography ? 713 : 714});
            }
            else if (indexType == (int)EnumIndexType.ColumnStore)
            {
                imageIndex = CompositeImageManager.CompositeImageIndex(new int[] { imageIndex, 774});
            }
            
            // For an unmatched type this is still the plain 712 from the first line.
            return imageIndex;
        }

        /// <summary>
        /// Get column TRLs stored at this object's children, for table (or view) case
        /// </summary>
        /// <returns> Trl collection of columns </returns>
        public TrlCollection GetColumnTrls() {
            // Uses the same arguments as GetListOfTrls, so it resolves to the same columns TRL as
            // the first child.
            TableIndexColumnsTrl columnsTrl = TableIndexColumnsTrl.GetTrl(Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[2], Parser.DatabaseObject);
            return columnsTrl.GetTrls();
        }

        /// <summary>
        /// Maps one result row into an IndexTrlData. IndexType and SpatialType default to -1 and
        /// Enabled defaults to true through the DoeUtils helpers. ObjectType and DataspaceType are
        /// cast with no check that the column is present. The four storage fields are optional
        /// columns, read only when the row's table defines them.
        /// </summary>
        public static IndexTrlData ReadIndexData(FastRow dataRow)
        {
            IndexTrlData internalData = new IndexTrlData();
            internalData.IndexType = DoeUtils.ReadIntField(dataRow, "IndexType", -1);
            internalData.SpatialType = DoeUtils.ReadIntField(dataRow, "SpatialType", -1);
            internalData.ObjectType = (string)dataRow["ObjectType"];
            internalData.DataspaceType = (string)dataRow["DataspaceType"];
            internalData.EnabledIndex = DoeUtils.ReadBoolField(dataRow, "Enabled", true);

            // A row with no Table has no column list to check, so all four optional fields stay at
            // their IndexTrlData defaults.
            if (dataRow.Table != null && dataRow.Table.Columns.Contains("StorageName"))
            {
                internalData.StorageName = (string)dataRow["StorageName"];
            }
            if (dataRow.Table != null && dataRow.Table.Columns.Contains("PartitionColumn"))
            {
                internalData.PartitionColumn = (string)dataRow["PartitionColumn"];
            }
            if (dataRow.Table != null && dataRow.Table.Columns.Contains("FStreamFilegroup"))
            {
                internalData.FilestreamFilegroup = (string)dataRow["FStreamFilegroup"];
            }
            if (dataRow.Table != null && dataRow.Table.Columns.Contains("FStreamPartitionScheme"))
            {
                internalData.FilestreamPartitionScheme = (string)dataRow["FStreamPartitionScheme"];
            }
            return internalData;
        }

        public bool IsViewIndex
        {
            get
            {
                // The comparison is case-insensitive, so "v" also counts as a view index.
                return String.Compare("V", InternalData.ObjectType, true) == 0;
            }
        }

        public bool IsPartitioned
        {
            get
            {
                // A data space type of "PS", in any letter case, marks the index as partitioned,
                // which selects the partitioned icon.
                return String.Compare("PS", InternalData.DataspaceType, true) == 0; 
            }
        }

        public bool IsXmlIndex
        {
            get
            {
                return InternalData.IndexType == (int)EnumIndexType.Xml;
            }
        }

        public bool IsSpatialIndex
        {
            get
            {
                return InternalData.IndexType == (int)EnumIndexType.Spatial;
            }
        }

        public bool IsClustered
        {
            get
            {
                return InternalData.IndexType == (int)EnumIndexType.Clustered;
            }
        }

        public bool IsColumnStore
        {
            get
            {
                return InternalData.IndexType == (int)EnumIndexType.ColumnStore;
            }
        }

        public string StorageName
        {
            get
            {
                return InternalData.StorageName;
            }
        }

        public string PartitionColumn
        {
            get
            {
                return InternalData.PartitionColumn;
            }
        }

        public string FStreamFilegroup
        {
            get
            {
                return InternalData.FilestreamFilegroup;
            }
        }

        public string FStreamPartitionScheme
        {
            get
            {
                return InternalData.FilestreamPartitionScheme;
            }
        }

        public bool EnabledIndex
        {
            get
            {
                return InternalData.EnabledIndex;
            }
        }

        /// <summary>
        /// Normalizes whatever Data holds. A FastTable is parsed from its first row by
        /// ReadIndexData, or gives an empty IndexTrlData when it has no rows; any other value is
        /// cast straight to IndexTrlData. Nothing is stored here, so every property read repeats
        /// this work.
        /// </summary>
        private IndexTrlData InternalData
        {
            get
            {
                if (Data is FastTable)
                {
                    IndexTrlData internalData = new IndexTrlData();
                    FastTable resultsData = (FastTable)Data;
                    if (resultsData.Rows.Count > 0)
                    {
                        internalData = ReadIndexData(resultsData.Rows[0]);
                    }
                    return internalData;
                }
                else
                {
                    return (IndexTrlData)Data;
                }
            }
        }

        public string Comment
        {
            get
            {
                // The comment is built once and then served from CachedComment.
                if (!HasCachedComment)
                {
                    // The raw int is cast to the enum without a range check, so -1 also gets cast.
                    EnumIndexType it = (EnumIndexType)InternalData.IndexType;
                    string sIndexType = DoeUtils.GetGlobalizedName(it);
                    // The result is the name, a line break, and the localized type name in upper
                    // case.
                    CachedComment = Name + Environment.NewLine + sIndexType.ToUpper();
                }
                return CachedComment;
            }
        }

        /// <summary>
        /// The method does generate the data
        /// </summary>
        protected override object GenerateData
        {
            // Runs the version-specific query with the four TRL parts as parameters and reads only
            // the first row, by ordinal: 3 is the index type, 4 the object type, 5 the data space
            // type, 6 the spatial type and 7 the enabled flag. With no rows it returns an
            // IndexTrlData with default values. The storage and filestream fields are never filled
            // on this path.
            get
            {
                using (new Busy())
                {
                    IndexTrlData internalData = new IndexTrlData();
                    SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@DatabaseName", Parser.Schema),
                    new SqlParameter("@TableOwner", Parser.Extra[1]),
                    new SqlParameter("@TableName", Parser.Extra[2]),
                    new SqlParameter("@IndexName", Parser.DatabaseObject)
                };

                    // The query text comes from _indexSql, so Init must have run before this
                    // point.
                    IDataReader reader = (IDataReader)Connection.Query(_indexSql.String(Connection), parameters);
                    try
                    {
                        if (reader.Read())
                        {
                            internalData.IndexType = DoeUtils.ConvertToInt(reader[3], -1);
                            internalData.SpatialType = DoeUtils.ConvertToInt(reader[6], -1);
                            internalData.ObjectType = (string)reader[4];
                            internalData.DataspaceType = (string)reader[5];
                            internalData.EnabledIndex = DoeUtils.ReadBoolField(reader[7], true);
                        }
                    }
                    finally
                    {
                        // The reader is disposed in finally, so it is closed even when a cast in
                        // the block above throws.
                        if (reader != null)
                        {
                            reader.Dispose();
                        }
                    }
                    return internalData;
                }
            }
        }

        /// <summary>
        /// Method encapsulated data (implemented by publics)
        /// </summary>
        /// <param name="data">data to encapsulation</param>
        /// <returns>data by public protocols</returns>
        protected override object EncapsulateData(object data)
        {
            // Wraps the raw data in an IndexCache bound to this TRL.
            return new IndexCache(this, data);
        }

        protected override string GetSchema() {
            // Returns the table name from Extra[2]. For example, Extra {"", "dbo", "Orders"} gives
            // "Orders"; a missing Parser or a shorter Extra gives an empty string.
            if ((Parser != null) && (Parser.Extra != null) && (Parser.Extra.Length > 2)) {
                return (Parser.Extra[2]);
            } else {
                return String.Empty;
            }
        }

        /// <summary>
        /// When the live cache for this node holds data, the clone is seeded with a copy of the
        /// object type, index type, spatial type and enabled flag, but not the storage fields.
        /// Otherwise the clone is a bare TRL at the same Location that loads its data on demand.
        /// </summary>
        object ICloneable.Clone()
        {
            IndexTrl resultIndex = null;
            ILiveCache cache = Quest.Toad.Cache.LiveCache.FindAndLockCache(this);
            if (cache != null)
            {
                try
                {
                    if (cache.Data != null)
                    {
                        IndexTrlData resultData = new IndexTrlData();
                        resultData.ObjectType = InternalData.ObjectType;
                        resultData.IndexType = InternalData.IndexType;
                        resultData.SpatialType = InternalData.SpatialType;
                        resultData.EnabledIndex = InternalData.EnabledIndex;
                        resultIndex = new IndexTrl(Parser.Trl, Connection, resultData);
                    }
                }
                finally
                {
                    // The lock from FindAndLockCache is released in finally, so it is freed even
                    // if building the copy throws.
                    cache.Release();
                }
            }
            if (resultIndex == null)
            {
                return new IndexTrl(Location, Connection);
            }
            return resultIndex;
        }

        public string Source
        {
            get
            {
                IndexObjectScriptTrl objectScriptTrl = IndexObjectScriptTrl.GetTrl(Location, Connection);
                // Source uses options derived from this node, while RecreateSource below uses the
                // fixed recreate options.
                return objectScriptTrl.GetScript(ScriptOptions.GetScriptOptionsForSource(this));
            }
        }

        public string RecreateSource
        {
            get
            {
                IndexObjectScriptTrl objectScriptTrl = IndexObjectScriptTrl.GetTrl(Location, Connection);
                return objectScriptTrl.GetScript(ScriptOptions.ScriptOptionsForRecreateSource);
            }
        }

        /// <summary>
        /// Builds the DROP statement for the server version; the options argument is not used, and
        /// the database name is not part of the statement. Every identifier has "]" doubled so it
        /// stays inside its bracket quoting, so an index named a]b becomes [a]]b].
        /// </summary>
        string ITrlDrop.GetDropSql(object options)
        {
            StringBuilder sb = new StringBuilder();
            if (Utils.IsAzure(Connection))
            {
                // Azure uses the DROP INDEX [index] ON [owner].[table] form, the same as version 9
                // and later.
                sb.AppendFormat("DROP INDEX [{0}] " + Environment.NewLine + "ON [{1}].[{2}];", Parser.DatabaseObject.Replace("]", "]]"), Parser.Extra[1].Replace("]", "]]"), Parser.Extra[2].Replace("]", "]]"));
            }
            else
            {
                if (Connection.Version.Major < 9)
                {
                    // Versions before 9 use the three-part form [owner].[table].[index].
                    sb.AppendFormat("DROP INDEX [{0}].[{1}].[{2}];", Parser.Extra[1].Replace("]", "]]"), Parser.Extra[2].Replace("]", "]]"), Parser.DatabaseObject.Replace("]", "]]"));
                }
                else
                {
                    sb.AppendFormat("DROP INDEX [{0}] " + Environment.NewLine + "ON [{1}].[{2}];", Parser.DatabaseObject.Replace("]", "]]"), Parser.Extra[1].Replace("]", "]]"), Parser.Extra[2].Replace("]", "]]"));
                }
            }
            return sb.ToString();
        }

        public ITrl[] GetDropExtraTrls(object options)
        {
            // No other TRLs are dropped together with an index.
            return null;
        }
        
        /// <summary>
        /// The enable action returns the shared options only on a SqlServer connection for a
        /// clustered index. The update-statistics action gets new options on every call, and any
        /// other action gets null.
        /// </summary>
        object ITrlActionOption.ActionOptions(string actionName)
        {
            if (actionName == EnumActionRHSType.IndexEnable.ToString())
            {
                if (Connection.Type == "SqlServer" && IsClustered)
                {
                    return indexEnableOptions;
                }
            }
            if (actionName == EnumActionRHSType.TableIndexUpdateStatistics.ToString())
            {
                return new TableStatisticsUpdateOptions(this);
            }
            return null;
        }

        /// <summary>
        /// Produces the layout that every other member reads from Parser: Type INDEX, the database
        /// in Schema, the index in DatabaseObject, and Extra set to an empty string, the owner and
        /// the table.
        /// </summary>
        public static string GetTrlLocation(IConnection iconnection, string databaseName, string owner, string tableName, string indexName) {
            TrlParser parser = new TrlParser(iconnection.TypeTrl);
            parser.Type = "INDEX";
            parser.Schema = databaseName;
            parser.DatabaseObject = indexName;
            parser.Extra = new string[3]{String.Empty, owner, tableName};
            return parser.Trl;
        }

        public static IndexTrl GetTrl(IConnection iconnection, string databaseName, string owner, string tableName, string indexName) {
            string trl = GetTrlLocation(iconnection, databaseName, owner, tableName, indexName);
            // Created without data, so the first data access runs GenerateData.
            IndexTrl indexTrl = new IndexTrl(trl, iconnection);
            return indexTrl;
        }

        /// <summary>
        /// Loads this index's extended properties and returns the value of the first one named
        /// ConstStrings.SqlPrincipal_MS_Description. When there is none, it returns the Value of a
        /// freshly constructed ExtendedProperty.
        /// </summary>
        public string Read() {
            ExtendedPropertiesPL propertiesPL = new ExtendedPropertiesPL();
            ExtendedProperty objectProperty = new ExtendedProperty(); 
            ExtendedPropsObjectInfo indexInfo = ExtendedPropsObjectInfo.GetTableIndexInfo(Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[2], Parser.DatabaseObject);
            propertiesPL.Initialize(EnumActionType.Alter, indexInfo, Connection, false);
            if (propertiesPL.Properties.Count >= 1) {
                foreach (ExtendedProperty property in propertiesPL.Properties) {
                    if (property.Name == ConstStrings.SqlPrincipal_MS_Description) {
                        objectProperty = property;
                        break;
                    }
                }
            }
            return objectProperty.Value;
        }

        /// <summary>
        /// Builds one script from a change-database prefix and the drop-and-create script that sets
        /// the description to notes, then runs it. A failure is rethrown from the CommandResult.
        /// The properties list cache is invalidated only after success, so later reads reload the
        /// new value.
        /// </summary>
        public void Write(string notes) {
            StringBuilder sb = new StringBuilder();
            ExtendedPropsObjectInfo indexInfo = ExtendedPropsObjectInfo.GetTableIndexInfo(Connection, Parser.Schema, Parser.Extra[1], Parser.Extra[2], Parser.DatabaseObject);
            ScriptOptions options = new ScriptOptions();
            // Batch separators are turned off for the prefix written by GetScriptChangeDB, so the
            // prefix and the property script go to ExecuteStatement as one statement.
            options.BatchSeparatorEnabled = false;
            ScriptUtils.GetScriptChangeDB(Parser.Schema, sb, options);
            sb.Append(indexInfo.DropCreateScript(ConstStrings.SqlPrincipal_MS_Description, notes, Connection));
            string script = sb.ToString();
            CommandResult cr = ScriptEngineHelper.ExecuteStatement(ref script, (Connection)Connection);
            if (cr.Exception != null){
                throw cr.Exception;
            }
            ((CachedTrl)ExtendedPropertiesListTrl.GetExtendedPropertiesListTrl(Connection, indexInfo)).InvalidateCache();
        }

        public string NotesDescription(ITrl trl) {
            // Joins the property name, the localized word "of" and the target TRL's Description,
            // separated by spaces.
            return ConstStrings.SqlPrincipal_MS_Description + " " + Toad.Util.Global.GetString(typeof(IndexTrl), "of") + " " + trl.Description;
        }

        public bool NotesSupported {
            get {
                // Notes are off only for the SqlAzure connection type, which matches the
                // extended-properties child being skipped on Azure.
                return Connection.Type != "SqlAzure";
            }
        }

        public string NotesMenuCaption {
            get {
                return ConstStrings.SqlPrincipal_MS_Description;
            }
        }
    }
}
