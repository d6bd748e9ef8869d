/*
 * Represents a view on a SQL Server or Azure connection as a tree node addressed by a TRL
 * location. The parser keeps the database in Schema, the owning schema in Extra[1] and the view
 * name in DatabaseObject. The node builds child nodes for properties, columns, data, indexes,
 * triggers, dependencies, grants, extended properties and script. It also emits DROP and ALTER
 * scripts and reads and writes the description extended property used as notes. Per-view flags
 * (system, encrypted, schema-bound) are fetched by GenerateData with the static query that Init
 * registers, then read back through InternalData to drive the comment, icon and system status.
 */
namespace Quest.Toad.SqlServer.Trl.Views
{
    using Quest.Toad.Cache;
    using Quest.Toad.Controls;
    using Quest.Toad.Db;
    using Quest.Toad.Processing;
    using Quest.Toad.SqlServer;
    using Quest.Toad.SqlServer.Common;
    using Quest.Toad.SqlServer.Common.Attributes;
    using Quest.Toad.SqlServer.Doe.Base;
    using Quest.Toad.SqlServer.Doe.Common;
    using Quest.Toad.SqlServer.Doe.Common.Enums;
    using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
    using Quest.Toad.SqlServer.Doe.Views;
    using Quest.Toad.SqlServer.LiveCache;
    using Quest.Toad.SqlServer.Query;
    using Quest.Toad.SqlServer.Trl;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;
    using System;
    using System.Data;
    using System.Text;

    public sealed class ViewTrl : LhsSqlObjectInSchemaTrl, ITrlColumnList, ITrl, ICloneable, ITrlDrop, ITrlAlter, ITrlDependencies, ITrlComment, ITrlSchemaBounded, ITrlExtraNotes
    {
        /// <summary>
        /// Shared multi-version query for the view flags. It stays null until Init runs, and
        /// GenerateData uses it without a check.
        /// </summary>
        private static Quest.Toad.Db.Sql viewSql;

        /// <summary>
        /// The node name comes from the parsed view name, and SystemFolder gets the localized
        /// System Views caption.
        /// </summary>
        public ViewTrl(string trl, Quest.Toad.Db.IConnection conn) : base(trl, conn)
        {
            base.Name = this.Parser.DatabaseObject;
            base.SystemFolder = Global.GetString(typeof(Quest.Toad.SqlServer.Trl.Views.ViewTrl), "System Views", new object[0]);
        }

        public ViewTrl(Quest.Toad.Trl.ITrlParser parser, Quest.Toad.Db.IConnection conn) : base(parser, conn)
        {
            base.Name = this.Parser.DatabaseObject;
            base.SystemFolder = Global.GetString(typeof(Quest.Toad.SqlServer.Trl.Views.ViewTrl), "System Views", new object[0]);
        }

        /// <summary>
        /// Takes flags already read elsewhere, marks system status from them and passes them to
        /// CacheData as this node's data.
        /// </summary>
        public ViewTrl(string trl, Quest.Toad.Db.IConnection conn, ViewTrlData viewTrlData) : this(trl, conn)
        {
            base.SystemObject = viewTrlData.IsSystem;
            base.CacheData(viewTrlData);
        }

        public ViewTrl(Quest.Toad.Trl.ITrlParser parser, Quest.Toad.Db.IConnection conn, ViewTrlData viewTrlData) : this(parser, conn)
        {
            base.SystemObject = viewTrlData.IsSystem;
            base.CacheData(viewTrlData);
        }

        /// <summary>
        /// Children get fixed location suffixes. Dependencies are added only for SqlServer
        /// connections outside the sys and INFORMATION_SCHEMA schemas. Extended properties are
        /// added only for SqlServer connections. The script node is added on any connection type,
        /// but only outside those two schemas. Properties, columns, data, indexes, triggers and
        /// grants are always added.
        /// </summary>
        protected override Quest.Toad.Trl.TrlCollection GetListOfTrls()
        {
            Quest.Toad.Trl.TrlCollection trls = new Quest.Toad.Trl.TrlCollection();
            string location = this.Location;
            trls.Add(new ViewPropertiesTrl(location + "/PROPERTIES", this.Connection));
            trls.Add(new ViewColumnTrl(location + "/COLUMNS", this.Connection));
            trls.Add(new ViewDataTrl(location + "/DATA", this.Connection));
            trls.Add(new ViewIndexesTrl(location + "/INDEXES", this.Connection));
            trls.Add(new ViewTriggersTrl(location + "/TRIGGERS", this.Connection));
            if ((this.Connection.Type == "SqlServer") && ((this.Parser.Extra[1] != "sys") && (this.Parser.Extra[1] != "INFORMATION_SCHEMA")))
            {
                trls.Add(new ViewDependencyTrl(location + "/FULLDEPENDENCES", this.Connection));
            }
            trls.Add(new ViewGrantsTrl(location + "/GRANTS", this.Connection));
            if (this.Connection.Type == "SqlServer")
            {
                trls.Add(new ViewExtendedPropertiesTrl(location + "/EXTENDEDPROPERTIES", this.Connection));
            }
            if ((this.Parser.Extra[1] != "sys") && (this.Parser.Extra[1] != "INFORMATION_SCHEMA"))
            {
                trls.Add(new ViewObjectScriptTrl(location + "/SCRIPT", this.Connection));
            }
            return trls;
        }

        public override Quest.Toad.Trl.TrlCollection GetTrls()
        {
            return this.GetListOfTrls();
        }

        public Quest.Toad.Trl.TrlCollection GetColumnTrls()
        {
            // Builds a temporary column node only to list its children.
            return new ViewColumnTrl(this.Location + "/" + "COLUMNS", this.Connection).GetTrls();
        }

        object ICloneable.Clone()
        {
            ViewTrl clone = null;
            // Holds the live-cache lock while copying the three cached flags into a new ViewTrl on
            // the same parser. The lock is released in finally even if copying throws.
            ILiveCache cache = Quest.Toad.Cache.LiveCache.FindAndLockCache(this);
            if (cache != null)
            {
                try
                {
                    if (cache.Data != null)
                    {
                        ViewTrlData data = new ViewTrlData();
                        data.IsSystem = this.InternalData.IsSystem;
                        data.SchemaBinding = this.InternalData.SchemaBinding;
                        data.IsEncrypted = this.InternalData.IsEncrypted;
                        clone = new ViewTrl(base.Parser, this.Connection, data);
                        clone.SystemObject = base.SystemObject;
                    }
                }
                finally
                {
                    cache.Release();
                }
            }
            // With no cache or no cached data, the clone is a plain ViewTrl built from the
            // location, carrying no preloaded flags.
            if (clone == null)
            {
                return new ViewTrl(this.Location, this.Connection);
            }
            return clone;
        }

        string ITrlDrop.GetDropSql(object options)
        {
            // Names are bracket-quoted with any ] doubled, so schema a]b and view v give DROP VIEW
            // [a]]b].[v];.
            string str = string.Format("DROP VIEW [{0}].[{1}];", this.Parser.Extra[1].Replace("]", "]]"), this.Parser.DatabaseObject.Replace("]", "]]"));
            bool useUseStatementEnabled = false;
            // Only a ScriptOptions with UseStatementEnabled adds the USE prefix; null or any other
            // options object yields the bare DROP.
            if (options is ScriptOptions)
            {
                useUseStatementEnabled = ((ScriptOptions) options).UseStatementEnabled;
            }
            if (useUseStatementEnabled)
            {
                // USE targets the database name, which the parser keeps in Schema.
                string str2 = string.Format("USE [{0}];\n", this.Parser.Schema.Replace("]", "]]"));
                return (str2 + str);
            }
            return str;
        }

        public ITrl[] GetDropExtraTrls(object options)
        {
            // Returns null: no extra nodes are dropped along with a view.
            return null;
        }

        public Quest.Toad.Trl.TrlCollection GetDependUses()
        {
            return this.DependUsesTrl.GetDependences();
        }

        public Quest.Toad.Trl.TrlCollection GetDependUsedBy()
        {
            return this.DependUsedByTrl.GetDependences();
        }

        string ITrlAlter.GetAlterSql(object options)
        {
            // The options argument is not consulted. The alter options are derived from the
            // connection, and a fresh ViewSqlObject in Alter mode produces the script.
            ScriptOptions scriptOptions = ScriptOptions.GetScriptOptionsForRecreateSource_Alter(this.Connection);
            ViewSqlObject viewSqlObject = new ViewSqlObject(this.Location, EnumActionType.Alter, this.Connection, false);
            return viewSqlObject.GetScript((StringBuilder) null, scriptOptions, (EventArgs) null);
        }

        public static ViewTrl GetViewTrl(Quest.Toad.Db.IConnection connection, string databaseName, string schemaName, string viewName)
        {
            // A null connection yields null instead of a node.
            if (connection == null)
            {
                return null;
            }
            return new ViewTrl(GetViewTrlLocation(connection, databaseName, schemaName, viewName), connection);
        }

        public static string GetViewTrlLocation(Quest.Toad.Db.IConnection connection, string databaseName, string schemaName, string viewName)
        {
            // Extra[0] stays empty and Extra[1] carries the schema, matching how the rest of the
            // class reads the parser.
            return new Quest.Toad.Trl.TrlParser(connection.TypeTrl) { Type = "VIEW", Schema = databaseName, DatabaseObject = viewName, Extra = new string[] { string.Empty, schemaName } }.Trl;
        }

        /// <summary>
        /// Must run before any GenerateData call, since that dereferences viewSql. Registers View2K
        /// for SqlServer 8.0, View2005 for SqlServer 9.0 and AzureView1_0 for SqlAzure 10.25.
        /// viewSql.String then picks a variant per connection.
        /// </summary>
        public static void Init()
        {
            viewSql = new Quest.Toad.Db.Sql(typeof(Quest.Toad.SqlServer.Trl.Views.ViewTrl), "ViewSql", "Get additional information about view", Quest.Toad.SqlServer.Query.Views.View2K, "SqlServer", "8.0");
            viewSql.Add(Quest.Toad.SqlServer.Query.Views.View2005, "SqlServer", "9.0");
            viewSql.Add(Quest.Toad.SqlServer.Query.Views.AzureView1_0, "SqlAzure", "10.25");
        }

        public string NotesDescription(Quest.Toad.Trl.ITrl trl)
        {
            return (this.NotesMenuCaption + " " + Global.GetString(typeof(Quest.Toad.SqlServer.Trl.Views.ViewTrl), "of", new object[0]) + " " + trl.Description);
        }

        /// <summary>
        /// Loads the view's extended properties and returns the value of the first one named
        /// SqlPrincipal_MS_Description. If there is none, it returns the Value of a newly
        /// constructed ExtendedProperty.
        /// </summary>
        public string Read()
        {
            ExtendedPropertiesPL pl = new ExtendedPropertiesPL();
            ExtendedProperty property = new ExtendedProperty();
            ExtendedPropsObjectInfo info = ExtendedPropsObjectInfo.GetViewInfo(this.Connection, this.Parser.Schema, this.Parser.Extra[1], this.Parser.DatabaseObject);
            pl.Initialize(EnumActionType.Alter, info, this.Connection, false);
            if (pl.Properties.Count > 0)
            {
                foreach (ExtendedProperty property2 in pl.Properties)
                {
                    if (property2.Name == ConstStrings.SqlPrincipal_MS_Description)
                    {
                        property = property2;
                        break;
                    }
                }
            }
            return property.Value;
        }

        public void Write(string notes)
        {
            StringBuilder builder = new StringBuilder();
            ExtendedPropsObjectInfo info = ExtendedPropsObjectInfo.GetViewInfo(this.Connection, this.Parser.Schema, this.Parser.Extra[1], this.Parser.DatabaseObject);
            ScriptOptions options = new ScriptOptions();
            options.BatchSeparatorEnabled = false;
            // The script first switches to the view's database, with the batch separator disabled.
            // The property script from DropCreateScript for the description with the new notes
            // follows.
            ScriptUtils.GetScriptChangeDB(this.Parser.Schema, builder, options);
            builder.Append(info.DropCreateScript(ConstStrings.SqlPrincipal_MS_Description, notes, this.Connection));
            string cmdText = builder.ToString();
            Quest.Toad.Db.CommandResult result = Quest.Toad.SqlServer.Doe.Utils.ScriptEngineHelper.ExecuteStatement(ref cmdText, (Quest.Toad.Db.Connection) this.Connection, new object[0]);
            // Any exception in the command result is rethrown to the caller.
            if (result.Exception != null)
            {
                throw result.Exception;
            }
        }

        public string Comment
        {
            get
            {
                // Computed once and cached: the view name, plus a second SCHEMABINDING line when
                // the view is schema-bound.
                if (!base.HasCachedComment)
                {
                    string cachedComment = this.Name;
                    if (this.SchemaBinding)
                    {
                        cachedComment = cachedComment + Environment.NewLine + "SCHEMABINDING";
                    }
                    base.CachedComment = cachedComment;
                }
                return base.CachedComment;
            }
        }

        /// <summary>
        /// Each access builds a new dependency node at /DEPUSEDBY. DependUsesTrl does the same at
        /// /DEPUSES, with the same help page and topic.
        /// </summary>
        public ObjDependencyTrl DependUsedByTrl
        {
            get
            {
                string helppage = "TS20.chm";
                string helptopic = @"Views\Define_View_Properties.htm";
                return new ObjDependencyTrl(this.Location + "/DEPUSEDBY", this.Connection, ObjDependency.View, helppage, helptopic);
            }
        }

        public ObjDependencyTrl DependUsesTrl
        {
            get
            {
                string helppage = "TS20.chm";
                string helptopic = @"Views\Define_View_Properties.htm";
                return new ObjDependencyTrl(this.Location + "/DEPUSES", this.Connection, ObjDependency.View, helppage, helptopic);
            }
        }

        /// <summary>
        /// Produces View database.schema.view through the localized format; assignments are
        /// ignored.
        /// </summary>
        public override string Description
        {
            get
            {
                string[] args = new string[] { Strings.GetLocalizedName("View", new object[0]), this.Parser.Schema, this.Parser.Extra[1], this.Parser.DatabaseObject };
                return Strings.GetLocalizedName("{0} {1}.{2}.{3}", args);
            }
            set
            {
            }
        }

        /// <summary>
        /// Wraps fetched data in a ViewCache tied to this node.
        /// </summary>
        protected override object EncapsulateData(object data)
        {
            return new Quest.Toad.SqlServer.LiveCache.ViewCache(this, data);
        }

        /// <summary>
        /// Schema binding picks between two image indexes, 767 when bound and 115 otherwise.
        /// Encryption layers index 422 over that choice as a composite image.
        /// </summary>
        protected override int GetImageIndex()
        {
            ViewTrlData data = this.InternalData;
            int imageIndex = data.SchemaBinding ? 767 : 115;
            if (data.IsEncrypted)
            {
                imageIndex = CompositeImageManager.CompositeImageIndex(new int[] { 422, imageIndex });
            }
            return imageIndex;
        }

        protected override ITrlSourceAsynchronous CreateTrlSource()
        {
            return ViewObjectScriptTrl.GetViewObjectScriptTrl(this.Location, this.Connection);
        }

        protected override object GenerateData
        {
            get
            {
                // Runs under a Busy scope. Only the first row of the result is read; if no row
                // comes back, every flag stays false.
                using (Busy busy = new Busy())
                {
                    ViewTrlData viewTrlData = new ViewTrlData();
                    if (this.Connection.Type == "SqlAzure")
                    {
                        // Azure takes its own connection, locks that connection's sync object and
                        // switches to the view's database. It then queries by view name and schema
                        // only.
                        IDbConnection connection = this.Connection.Db();
                        try
                        {
                            lock (((Quest.Toad.Db.Connection) this.Connection).SyncObject(connection))
                            {
                                this.Connection.ChangeSchema(connection, this.Parser.Schema);
                                using (IDataReader reader = this.Connection.Query(connection, viewSql.String(this.Connection), new object[] { this.Name, this.Parser.Extra[1] }))
                                {
                                    if (reader.Read())
                                    {
                                        viewTrlData.IsSystem = (bool) reader[0];
                                        viewTrlData.IsEncrypted = (bool) reader[1];
                                        // Schema binding is true only when the third column equals
                                        // the string "1". The first two columns are cast straight
                                        // to bool.
                                        viewTrlData.SchemaBinding = reader[2].Equals("1");
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // Released in finally so the connection is returned even when the
                            // query throws.
                            this.Connection.Release(connection);
                        }
                    }
                    else
                    {
                        // Other connections pass database, view name and schema as query arguments
                        // on the shared connection.
                        using (IDataReader reader = this.Connection.Query(viewSql.String(this.Connection), new object[] { this.Parser.Schema, this.Parser.DatabaseObject, this.Parser.Extra[1] }))
                        {
                            if (reader.Read())
                            {
                                viewTrlData.IsSystem = (bool) reader[0];
                                viewTrlData.IsEncrypted = (bool) reader[1];
                                viewTrlData.SchemaBinding = reader[2].Equals("1");
                            }
                        }
                    }
                    // Producing the data also updates the node's system status as a side effect.
                    base.SystemObject = viewTrlData.IsSystem;
                    return viewTrlData;
                }
            }
        }

        public bool IsEncrypted
        {
            get
            {
                return this.InternalData.IsEncrypted;
            }
        }

        private ViewTrlData InternalData
        {
            get
            {
                // Casts the base Data to ViewTrlData; IsEncrypted, SchemaBinding, Clone and the
                // icon all read the flags through here.
                return (ViewTrlData) this.Data;
            }
        }

        public string NotesMenuCaption
        {
            get
            {
                return ConstStrings.SqlPrincipal_MS_Description;
            }
        }

        public bool NotesSupported
        {
            get
            {
                // Notes are offered on every connection type except SqlAzure.
                return (this.Connection.Type != "SqlAzure");
            }
        }

        public bool SchemaBinding
        {
            get
            {
                return this.InternalData.SchemaBinding;
            }
        }
    }
}
