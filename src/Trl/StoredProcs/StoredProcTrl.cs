/*
 * Represents one stored procedure in the object tree. The locator holds the database in Schema,
 * the schema name in Extra[1] and the procedure name in DatabaseObject. GenerateData runs the
 * static query registered by Init to load the CLR, system and encrypted flags. That cached data
 * drives the image, debugging support and cloning. The child list, drop and alter scripts,
 * parameter columns and dependency lookups each build new Trls or script objects from this
 * locator. Notes are kept in the extended property named by
 * ConstStrings.SqlPrincipal_MS_Description; they are read through ExtendedPropertiesPL and written
 * by running a drop-and-create script on the connection.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.Cache;
using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.Processing;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.StoredProcs;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Query;

namespace Quest.Toad.SqlServer.Trl.StoredProcs {
    public sealed class StoredProcTrl : LhsSqlObjectInSchemaTrl, ITrlCode, ICloneable, ITrlDrop, ITrlAlter, ITrlColumnList, ITrl, ITrlDependencies, ITrlExtraNotes {

        #region Static

        private static Sql storedProcTrlDataSql;

        /// <summary>
        /// Name comes straight from the locator's DatabaseObject, so it is available before any
        /// server query.
        /// </summary>
        public StoredProcTrl(string trl, IConnection conn) : base(trl, conn) {
            Name = Parser.DatabaseObject;
            SystemFolder = Global.GetString(typeof(StoredProcTrl), "System Stored Procedures");
        }

        // Constructor used by Clone to avoid double-lookup on Trl from a list
        public StoredProcTrl(string trl, IConnection conn, StoredProcTrlData data) : this(trl, conn) {
            // The flags are copied before CacheData so the new object reports them without running
            // GenerateData again.
            SystemObject = data.IsSystemObject;
            IsCLRType = data.IsCLRType;
            CacheData(data);                    // Prepopulate the cache with the data
        }

        /// <summary>
        /// Runs inside a Busy scope. Columns are read by position: column 0 goes to CheckIfCLRType,
        /// column 1 is the system flag and column 2 is the encrypted flag. If no row comes back,
        /// the StoredProcTrlData is returned as created. In either case, SystemObject and IsCLRType
        /// on this Trl are updated from the result.
        /// </summary>
        protected override object GenerateData {
            get {
                using (new Busy())
                {
                    var data = new StoredProcTrlData();
                    // On SqlAzure the query receives no database argument. A separate connection
                    // is therefore obtained, locked through its SyncObject while ChangeSchema
                    // switches it to the procedure's database, and queried there. It is released
                    // in finally even if the query throws. IsCLRType is always set to false on
                    // this path.
                    if (Connection.Type == "SqlAzure")
                    {
                        var conn = Connection.Db();
                        try
                        {
                            lock ((Connection as Quest.Toad.Db.Connection).SyncObject(conn))
                            {
                                this.Connection.ChangeSchema(conn, this.Parser.Schema);

                                using (IDataReader reader = Connection.Query(conn, storedProcTrlDataSql.String(Connection), Name, owner)) {
                                    if (reader.Read()) {
                                        data.IsCLRType = false;
                                        data.IsSystemObject = (bool)reader[1];
                                        data.IsEncrypted = (bool)reader[2];
                                    }
                                }
                            }
                        }
                        finally
                        {
                            Connection.Release(conn);
                        }

                    }
                    else
                    {
                        // Other servers receive the database name as the first query argument, so
                        // the query runs without switching database.
                        using (IDataReader reader = Connection.Query(storedProcTrlDataSql.String(Connection), Parser.Schema, Name, owner))
                        {
                            if (reader.Read())
                            {
                                data.IsCLRType = Utils.CheckIfCLRType((string)reader[0]);
                                data.IsSystemObject = (bool)reader[1];
                                data.IsEncrypted = (bool)reader[2];
                            }
                        }
                    }

                    SystemObject = data.IsSystemObject;
                    IsCLRType = data.IsCLRType;
                    return data;
                }
            }
        }

        /// <summary>
        /// Source text is served by the script Trl at the same location.
        /// </summary>
        protected override ITrlSourceAsynchronous CreateTrlSource() {
            var trl = StoredProcObjectScriptTrl.GetStoredProcObjectScriptTrl(Location, Connection);
            return trl;
        }

        private StoredProcTrlData InternalData {
            get {
                return (StoredProcTrlData)Data;
            }
        }

        #endregion //Static

        /// <summary>
        /// The properties, parameters, grants and script nodes are always listed. The dependency
        /// and extended-property nodes are added only when the connection type is SqlServer. Each
        /// child locator appends a fixed suffix to this one.
        /// </summary>
        protected override TrlCollection GetListOfTrls() {
            TrlCollection items = new TrlCollection {
                                                        new StoredProcPropertiesTrl(Location + "/PROPERTIES", Connection),
                                                        new StoredProcParametersTrl(Location + "/PARAMS", Connection),
                                                    };

            if (Connection.Type == "SqlServer") {
                items.Add(new StoredProcDependencyTrl(Location + "/FULLDEPENDENCES", Connection));
            }

            items.Add(new StoredProcGrantsTrl(Location + "/GRANTS", Connection));
            if (this.Connection.Type == "SqlServer")
            {
                items.Add(new StoredProcExtendedPropertiesTrl(Location + "/EXTENDEDPROPERTIES", Connection));
            }

            items.Add(new StoredProcObjectScriptTrl(Location + "/SCRIPT", Connection));
            return items;
        }

        /// <summary>
        /// A new ObjDependencyTrl is built on every access. DependUsesTrl and DependUsedByTrl
        /// differ only in their locator suffix.
        /// </summary>
        public ObjDependencyTrl DependUsesTrl {
            get {
                string helpFile = "TS20.chm";
                string helpTopic = "Stored_Procedures\\Stored_Procs.htm";
                return new ObjDependencyTrl(Location + "/DEPUSES",
                                       this.Connection, ObjDependency.StoredProc, helpFile, helpTopic);
            }
        }

        public ObjDependencyTrl DependUsedByTrl {
            get {
                string helpFile = "TS20.chm";
                string helpTopic = "Stored_Procedures\\Stored_Procs.htm";
                return new ObjDependencyTrl(Location + "/DEPUSEDBY",
                                       this.Connection, ObjDependency.StoredProc, helpFile, helpTopic);
            }
        }

        /// <summary>
        /// The CLR test comes first, so a procedure that is both CLR and encrypted gets only the
        /// CLR overlay. A procedure that is neither keeps the plain base image.
        /// </summary>
        protected override int GetImageIndex() {
            int image = 96;
            StoredProcTrlData internalData = this.InternalData;
            if (internalData.IsCLRType) {
                // Turned on for all CLR type
                image = CompositeImageManager.CompositeImageIndex(482, image);
            } else if (internalData.IsEncrypted) {
                // only if encrypted
                image = CompositeImageManager.CompositeImageIndex(422, image);
            }
            return image;
        }

        protected override object EncapsulateData(object data) {
            return new StoredProcCache(this, data);
        }
		
		#region ITrl Members

        /// <summary>
        /// Formats a localized label followed by database, schema and name, as in Stored Proc
        /// Sales.dbo.GetOrders. The setter ignores assignments because the text is always derived
        /// from the locator.
        /// </summary>
        public override string Description {
            get {
                return Strings.GetLocalizedName("{0} {1}.{2}.{3}", Strings.GetLocalizedName("Stored Proc"), this.Parser.Schema, this.Parser.Extra[1],
                       this.Parser.DatabaseObject);
            }
            set { }
        }

        #endregion

        #region ITrlCode Members

        /// <summary>
        /// Major version 9 or later selects TSQL2005; version 8 selects TSQL.
        /// </summary>
        public string Language {
            get {
                return this.Connection.Version.Major >= 9 ? "TSQL2005" : "TSQL";
            }
        }

        /// <summary>
        /// Debugging is offered only when the cached data shows the procedure is neither CLR nor
        /// encrypted.
        /// </summary>
        public bool CanDebugInformation() {
            StoredProcTrlData item = this.InternalData;
            return !item.IsCLRType && !item.IsEncrypted;
        }


        public string TextFromServer {
            get {
                return Quest.Toad.Db.Connection.GetEditorDebugText((Quest.Toad.Db.Connection)Connection, this);
            }
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// When the live cache holds data, the clone reuses a copy of it and skips another server
        /// query; the cache lock is released in finally. Without a cache or cached data, the clone
        /// is a plain new instance built from Location.
        /// </summary>
        object ICloneable.Clone() {
            StoredProcTrl clone = null;
            var liveCache = Quest.Toad.Cache.LiveCache.FindAndLockCache(this);
            if (liveCache != null) {
               try {
                    if(liveCache.Data != null )
                    {
                        StoredProcTrlData data = this.InternalData.Clone() as StoredProcTrlData;
                        clone = new StoredProcTrl(this.Parser.Trl, this.Connection, data);
                    }
                } finally {
                    // Always release
                    liveCache.Release();
                }
            }

            if (clone == null) {
                return new StoredProcTrl(this.Location, (IConnection)this.Connection);
            } else {
                return clone;
            }
        }

        #endregion

        #region ITrlDrop Members

        /// <summary>
        /// Closing brackets in the schema and name are doubled so they stay inside bracket quoting:
        /// a name a]b becomes [a]]b]. The statement has no database part, so it acts on the
        /// connection's current database.
        /// </summary>
        string ITrlDrop.GetDropSql(object options) {
            return string.Format("DROP PROCEDURE [{0}].[{1}];", this.Parser.Extra[1].Replace("]", "]]"), this.Parser.DatabaseObject.Replace("]", "]]"));
        }

        public ITrl[] GetDropExtraTrls(object options) {
            return null;
        }

        /// <summary>
        /// Each call builds a fresh dependency Trl and queries it.
        /// </summary>
        public TrlCollection GetDependUses() {
            return DependUsesTrl.GetDependences();
        }

        public TrlCollection GetDependUsedBy() {
            return DependUsedByTrl.GetDependences();
        }

        #endregion ITrlDrop Members

        #region ITrlAlter Members

        /// <summary>
        /// Builds the ALTER text with SPSqlObject in Alter mode, using the recreate-source ALTER
        /// script options for this connection.
        /// </summary>
        string ITrlAlter.GetAlterSql(object options) {
            ScriptOptions alterOptions = ScriptOptions.GetScriptOptionsForRecreateSource_Alter(this.Connection);
            string v;
            SPSqlObject spSqlObject = new SPSqlObject(Location, EnumActionType.Alter, this.Connection, false);
            v = spSqlObject.GetScript((StringBuilder)null, alterOptions, (EventArgs)null);
            return v;
        }
        #endregion // ITrlAlter Members

        #region ITrlColumnList Members
        /// <summary>
        /// The procedure's parameters serve as its column list, taken from a new parameters Trl at
        /// the PARAMS child locator.
        /// </summary>
        public TrlCollection GetColumnTrls() {
            StoredProcParametersTrl paramTrl = new StoredProcParametersTrl(Location + "/" + "PARAMS", Connection);
            return paramTrl.GetTrls();
        }

        #endregion ITrlColumnList Members

        /// <summary>
        /// Registers the flag query for SqlServer 8.0 and 9.0 and for SqlAzure 10.25. GenerateData
        /// reads storedProcTrlDataSql, so Init must run before any procedure data is loaded.
        /// </summary>
        public static void Init() {
            storedProcTrlDataSql = new Sql(typeof(StoredProcTrl), "StoredProcTrlData", "Get basic information about a stored procedure");
            storedProcTrlDataSql.Add(Quest.Toad.SqlServer.Query.StoredProcs.StoredProc2K, "SqlServer", "8.0");
            storedProcTrlDataSql.Add(Quest.Toad.SqlServer.Query.StoredProcs.StoredProc2005, "SqlServer", "9.0");
            storedProcTrlDataSql.Add(Quest.Toad.SqlServer.Query.StoredProcs.AzureStoredProc1_0, "SqlAzure", "10.25");
        }

        /// <summary>
        /// Extra[0] stays empty and Extra[1] carries the schema name; Description, the DROP
        /// statement and the notes methods all read that slot.
        /// </summary>
        public static string GetTrlLocation(IConnection conn, string databaseName, string schemaName, string storedProcName) {
            TrlParser parser = new TrlParser(conn.TypeTrl) {
                Type = "STOREDPROC",
                Schema = databaseName,
                DatabaseObject = storedProcName,
                Extra = new string[] {
                                        string.Empty,
                                        schemaName
                                    }
            };

            return parser.Trl;
        }

        public static StoredProcTrl GetTrl(IConnection conn, string databaseName, string schemaName, string storedProcName) {
            string location = GetTrlLocation(conn, databaseName, schemaName, storedProcName);
            StoredProcTrl trl = new StoredProcTrl(location, conn);
            return trl;
        }

        #region ITrlExtraNotes Members

        /// <summary>
        /// Loads the procedure's extended properties and returns the value of the first one whose
        /// name equals SqlPrincipal_MS_Description. When none matches, it returns the value of a
        /// newly constructed ExtendedProperty.
        /// </summary>
        public string Read() {
            ExtendedPropertiesPL pl = new ExtendedPropertiesPL();
            ExtendedProperty notesProperty = new ExtendedProperty();
            ExtendedPropsObjectInfo spInfo = ExtendedPropsObjectInfo.GetProcedureInfo(this.Connection.Version, this.Parser.Schema, this.Parser.Extra[1], this.Parser.DatabaseObject);
            pl.Initialize(EnumActionType.Alter, spInfo, this.Connection, false);
            if (pl.Properties.Count > 0) {
                foreach (ExtendedProperty notes in pl.Properties) {
                    if (notes.Name == ConstStrings.SqlPrincipal_MS_Description) {
                        notesProperty = notes;
                        break;
                    }
                }
            }

            return notesProperty.Value;
        }

        /// <summary>
        /// The script first switches to the procedure's database, with the batch separator turned
        /// off, and then appends a drop-and-create of the description property holding the new
        /// notes. Any exception reported in the CommandResult is rethrown to the caller.
        /// </summary>
        public void Write(string notes) {
            StringBuilder sb = new System.Text.StringBuilder();
            ExtendedPropsObjectInfo spInfo = ExtendedPropsObjectInfo.GetProcedureInfo(this.Connection.Version, this.Parser.Schema, this.Parser.Extra[1], this.Parser.DatabaseObject);
            ScriptOptions scriptOptions = new ScriptOptions();
            scriptOptions.BatchSeparatorEnabled = false;
            ScriptUtils.GetScriptChangeDB(this.Parser.Schema, sb, scriptOptions);
            sb.Append(spInfo.DropCreateScript(ConstStrings.SqlPrincipal_MS_Description, notes, this.Connection));
            string caption = sb.ToString();
            CommandResult result = ScriptEngineHelper.ExecuteStatement(ref caption, (Quest.Toad.Db.Connection)this.Connection, new object[0]);
            if (result.Exception != null) {
                throw result.Exception;
            }
        }

        /// <summary>
        /// Joins the property name, a localized "of" and the given Trl's Description.
        /// </summary>
        public string NotesDescription(ITrl trl) {
            return ConstStrings.SqlPrincipal_MS_Description + " " + Global.GetString(typeof (StoredProcTrl), "of") +
                   " " + trl.Description;
        }

        /// <summary>
        /// Notes are turned off only for SqlAzure connections.
        /// </summary>
        public bool NotesSupported {
            get { return (this.Connection.Type != "SqlAzure") ? true : false; }
        }

        public string NotesMenuCaption {
            get { return ConstStrings.SqlPrincipal_MS_Description; }
        }

        #endregion //ITrlExtraNotes Members
    }
}
