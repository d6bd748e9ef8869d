/*
 * Represents one user-defined function in the object browser. GenerateData runs the
 * version-specific query from Init once and returns a UdfTrlData with the function type, CLR,
 * system, encryption and schemabinding flags. The cache wraps that data in a UdfCache, and
 * SchemaBinding, FunctionType, the image index, debugging checks and drop or alter SQL all read it
 * through InternalData. Child trls for properties, parameters, grants and script, plus
 * dependencies and extended properties on SqlServer, are built by appending suffixes to Location.
 * The locator's Schema holds the database, Extra[1] the owner and DatabaseObject the function
 * name.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Quest.Toad.Cache;
using Quest.Toad.Controls;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.UDF;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Processing;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Trl.Udfs
{
    /// <summary>
    /// trl for a udf
    /// </summary>
    public sealed class UdfTrl : LhsObjectInSchemaTrl, ITrlSource, ITrlCode, ICloneable, ITrlDrop, ITrlAlter, ITrlColumnList, ITrl, ITrlDependencies, ITrlComment, ITrlSchemaBounded, ITrlExtraNotes
    {
        #region Constructor
        private string editorText = null;

        /// <summary>
        /// Constructor for the UdfTrl
        /// </summary>
        /// <param name="trl">udf trl</param>
        /// <param name="conn">what connection this belongs to</param>
        public UdfTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // The display name is the function name taken from the locator.
            this.Name = Parser.DatabaseObject;
            SystemFolder = Global.GetString(typeof(UdfTrl), "System Functions");
        }

        /// <summary>
        /// used to populate a UdfTrl with a known UdfTrlData, used so UdfTrl.Clone doesn't include a cache 
        /// lookup
        /// </summary>
        /// <param name="trl">udf trl</param>
        /// <param name="conn">what connection this belongs to</param>
        /// <param name="data">actual data</param>
        public UdfTrl(string trl, IConnection conn, UdfTrlData data)
            : this(trl, conn)
        {
            // These flags mirror the ones GenerateData sets, so an instance built from known data
            // looks the same as one that queried the server.
            SystemObject = data.IsSystemObject;
            IsCLRType = data.IsCLRType;
            CacheData(data);
        }
        #endregion

        #region BaseObjTrl overrides
        /// <summary>
        /// generates this cached trl
        /// </summary>
        protected override object GenerateData
        {
            get
            {
                object SyncRoot = null;
                UdfTrlData res;
                using (new Busy())
                {
                    res = new UdfTrlData();
                        // Azure needs its own connection, which is switched to the function's
                        // database before querying and is given only the name and owner. Other
                        // servers get the database as the first query parameter instead.
                        if (Connection.Type == "SqlAzure")
                        {
                            IDbConnection conn = Connection.Db();
                            try
                            {
                                // The connection's sync object is held for both the database
                                // switch and the query, so other code that locks the same object
                                // cannot use the connection in between.
                                lock (SyncRoot = ((Connection)Connection).SyncObject(conn))
                                {
                                    Connection.ChangeSchema(conn, Parser.Schema);

                                    using (IDataReader reader = Connection.Query(conn, udfTrlSql.String(Connection), Name, Parser.Extra[1]))
                                    {
                                        // If no row comes back, res keeps the default values of a
                                        // new UdfTrlData.
                                        if (reader.Read())
                                        {
                                            res.IsCLRType = false; // No CLR functions in Azure, no need to check
                                            res.FunctionType = UdfListTrl.SqlObjectTypeAcronymToFunctionType((string)reader[0]);
                                            res.IsSystemObject = (bool)reader[1];
                                            res.IsEncrypted = (bool)reader[2];
                                            res.SchemaBinding = reader[3].Equals("1") ? true : false;
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                // The connection is released in finally, so it is returned even
                                // when the query or a cast throws.
                                Connection.Release(conn);
                            }
                        }
                        else
                        {
                            using (IDataReader reader = Connection.Query(udfTrlSql.String(Connection), Parser.Schema, Name, Parser.Extra[1]))
                            {
                                if (reader.Read())
                                {
                                    // Column 0 is the object type acronym, used here both for the
                                    // CLR test and for the function type.
                                    res.IsCLRType = Utils.CheckIfCLRType((string)reader[0]);
                                    res.FunctionType = UdfListTrl.SqlObjectTypeAcronymToFunctionType((string)reader[0]);
                                    res.IsSystemObject = (bool)reader[1];
                                    res.IsEncrypted = (bool)reader[2];
                                    // Column 3 is compared with the string "1", so only that value
                                    // gives true.
                                    res.SchemaBinding = reader[3].Equals("1") ? true : false;
                                }
                            }
                        }
                    
                    // DOE
                    SystemObject = res.IsSystemObject;
                    // These flags are copied to the base on every generation, matching what the
                    // data constructor does.
                    IsCLRType = res.IsCLRType;
                }
                return res;
            }
        }
        /// <summary>
        /// return the cached data for this UdfTrl
        /// </summary>
        private UdfTrlData InternalData
        {
            // Every data-backed property goes through this cast, so reading it loads the cache if
            // needed.
            get { return (UdfTrlData)Data; }
        }

        /// <summary>
        /// Returns the list of components into which an UDF can be broken down
        /// </summary>
        protected override TrlCollection GetListOfTrls()
        {
            // Dependencies and extended properties are added only when the type is exactly
            // "SqlServer". An Azure connection therefore gets four children: properties,
            // parameters, grants and script. SqlServer gets six.
            TrlCollection res = new TrlCollection();
            res.Add(new UdfPropertiesTrl(Location + "/PROPERTIES", Connection));
            res.Add(new UdfParametersTrl(Location + "/PARAMS", Connection));
            if (Connection.Type == "SqlServer")
                res.Add(new UdfDependencyTrl(Location + "/FULLDEPENDENCES", Connection));
            res.Add(new UdfGrantsTrl(Location + "/GRANTS", Connection));
            if (Connection.Type == "SqlServer")
                res.Add(new UdfExtendedPropertiesTrl(Location + "/EXTENDEDPROPERTIES", Connection));
            res.Add(new UdfCLRObjectScriptTrl(Location + "/SCRIPT", Connection));

            return res;
        }

        /// <summary>
        /// objects that this udf depends upon
        /// </summary>
        public ObjDependencyTrl DependUsesTrl
        {
            get
            {
                String helpfile = "TS20.chm";
                String helptopic = @"UDFs\UDFs.htm";
                return new ObjDependencyTrl(Location + "/DEPUSES", Connection, ObjDependency.UDF, helpfile, helptopic);
            }
        }
        /// <summary>
        /// objects that depend upon this udf
        /// </summary>
        public ObjDependencyTrl DependUsedByTrl
        {
            get
            {
                String helpfile = "TS20.chm";
                String helptopic = @"UDFs\UDFs.htm";
                return new ObjDependencyTrl(Location + "/DEPUSEDBY", Connection, ObjDependency.UDF, helpfile, helptopic);
            }
        }

        /// <summary>
        /// provides the imageindex to use for the caller node
        /// </summary>
        protected override int GetImageIndex()
        {
            // The base index is 766 for a schema-bound function and 87 otherwise. The CLR overlay
            // 482 is checked first, so an encrypted CLR function gets only the CLR overlay, not
            // 422.
            int index = SchemaBinding ? 766 : 87;
            UdfTrlData data = InternalData;
            if (data.IsCLRType)
                index = CompositeImageManager.CompositeImageIndex(482, index);
            else if (data.IsEncrypted)
                index = CompositeImageManager.CompositeImageIndex(422, index);

            return index;
        }

        /// <summary>
        /// <seealso cref="BaseObjTrl.EncapsulateData"/>
        /// </summary>
        protected override object EncapsulateData(object data)
        {
            return new UdfCache(this, data);
        }
        #endregion

        #region UdfTrl Properties
        /// <summary>
        /// provides the string for the description window item
        /// </summary>
        public override string Description
        {
            // The format "{0} {1}.{2}.{3}" is filled with the localized "UDF", the database, the
            // owner and the name. The setter ignores every assignment.
            get { return Strings.GetLocalizedName("{0} {1}.{2}.{3}", Strings.GetLocalizedName("UDF"), Parser.Schema, Parser.Extra[1], Parser.DatabaseObject); }
            set { }
        }

        /// <summary>
        /// schema bound
        /// </summary>
        public bool SchemaBinding
        {
            get { return InternalData.SchemaBinding; }
        }
        /// <summary>
        /// function type
        /// </summary>
        public UdfType FunctionType
        {
            get { return InternalData.FunctionType; }
        }

        /// <summary>
        /// is this a scalar function
        /// </summary>
        public bool IsScalar
        {
            // Reading this loads the cached data through FunctionType.
            get { return FunctionType == UdfType.Scalar; }
        }

        /// <summary>
        /// Used to expose UDF Source in a DOE independent way
        /// </summary>
        public string Source
        {
            get
            {
                // Source and RecreateSource use the same script trl but different options: Source
                // builds them from this trl, RecreateSource from the connection.
                BaseObjectScriptTrl udfScript = UdfCLRObjectScriptTrl.GetUdfCLRObjectScriptTrl(Location, Connection);
                return udfScript.GetScript(Quest.Toad.SqlServer.Doe.Base.ScriptOptions.GetScriptOptionsForSource(this));
            }
        }

        /// <summary>
        /// Used to expose UDF RecreateSource in a DOE independent way
        /// </summary>
        public string RecreateSource
        {
            get
            {
                BaseObjectScriptTrl udfScript = UdfCLRObjectScriptTrl.GetUdfCLRObjectScriptTrl(Location, Connection);
                return udfScript.GetScript(Quest.Toad.SqlServer.Doe.Base.ScriptOptions.GetScriptOptionsForRecreateSource(Connection));
            }
        }

        /// <summary>
        /// 2005 changes how we parse
        /// </summary>
        public string Language
        {
            // Major version 9 or higher selects TSQL2005. For example, 8 gives TSQL and 10 gives
            // TSQL2005.
            get { return (Connection.Version.Major >= 9) ? "TSQL2005" : "TSQL"; }
        }

        /// <summary>
        /// Determines if the object can be debugged for information in advance before spending time checking the permissions
        /// </summary>
        /// <returns>
        /// Returns the result. If the object is encrypted return false. If the object is CLR return false.
        /// </returns>
        public bool CanDebugInformation()
        {
            UdfTrlData data = InternalData;
            // Only the cached flags are checked, so a CLR or encrypted function is rejected before
            // any permission query.
            return !data.IsCLRType && !data.IsEncrypted;
        }

        #region ITrlSource Members

        /// <summary>
        /// Reads the source text from the database. 
        /// </summary>
        public String TextFromServer
        {
            get
            {
                return Quest.Toad.Db.Connection.GetEditorDebugText((Connection)Connection, this);
            }
            set
            {
                editorText = value;
            }
        }

        #endregion
        #endregion

        #region ICloneable Members

        object ICloneable.Clone()
        {
            UdfTrl res = null;
            // The cache is found and locked so its data cannot change while it is copied, and it
            // is released in finally. When a cache with data exists, the clone gets a copy of
            // UdfTrlData through the data constructor. Otherwise a plain instance is built from
            // Location and loads its data later.
            ILiveCache cache = Quest.Toad.Cache.LiveCache.FindAndLockCache(this);
            if (cache != null)
            {
                try
                {
                    if (cache.Data != null)
                    {
                        UdfTrlData newData = InternalData.Clone() as UdfTrlData;
                        res = new UdfTrl(Parser.Trl, Connection, newData);
                    }
                }
                finally
                {
                    cache.Release();
                }
            }
            if (res == null)
            {
                return new UdfTrl(Location, Connection);
            }
            return res;
        }

        #endregion

        #region ITrlDrop Members

        string ITrlDrop.GetDropSql(object options)
        {
            // A closing bracket is doubled to escape it inside brackets. For example, owner a]b
            // and name f give DROP FUNCTION [a]]b].[f];. Only owner and name are used, so the
            // statement names a two-part object.
            string strOwner = Parser.Extra[1].Replace("]", "]]");
            string strUDF = Parser.DatabaseObject.Replace("]", "]]");
            // Aggregates need DROP AGGREGATE, and every other function type gets DROP FUNCTION.
            if (FunctionType == UdfType.Aggregate)
                return string.Format("DROP AGGREGATE [{0}].[{1}];",
                    strOwner, strUDF);
            return
                string.Format("DROP FUNCTION [{0}].[{1}];", strOwner, strUDF);
        }

        public ITrl[] GetDropExtraTrls(object options)
        {
            // Dropping a function brings no extra trls.
            return null;
        }
        #endregion

        #region ITrlAlter Members

        string ITrlAlter.GetAlterSql(object options)
        {
            String alterSql = null;
            // Aggregates get no alter script, so null is returned for them.
            if (FunctionType != UdfType.Aggregate)
            {
                Quest.Toad.SqlServer.Doe.Base.ScriptOptions doeOptions = Quest.Toad.SqlServer.Doe.Base.ScriptOptions.GetScriptOptionsForRecreateSource_Alter(Connection);

                // CLR functions are scripted by UDFSqlObject and T-SQL functions by UDFProperties,
                // both with the same recreate-as-alter options.
                if (IsCLRType)
                {
                    UDFSqlObject sqlObject = new UDFSqlObject(this.Location, EnumActionType.Alter, this.Connection, false);
                    alterSql = sqlObject.GetScript(null, doeOptions, null);
                }
                else
                {
                    UDFProperties prop = new UDFProperties(this, Quest.Toad.SqlServer.Doe.Common.Enums.EnumActionType.Alter)
                    {
                        ScriptOptions = doeOptions,
                    };
                    alterSql = prop.GetScript(null, doeOptions);
                }
            }
            return alterSql;
        }

        #endregion

        #region ITrlColumnList members
        public TrlCollection GetColumnTrls()
        {
            // The function's parameters serve as its column list.
            UdfParametersTrl trlParams = new UdfParametersTrl(this.Location + "/" + "PARAMS", Connection);
            return trlParams.GetTrls();
        }
        #endregion

        #region ITrlDependencies Members
        public TrlCollection GetDependUses()
        {
            // Each call builds a new dependency trl before asking for its dependencies.
            return DependUsesTrl.GetDependences();
        }

        public TrlCollection GetDependUsedBy()
        {
            return DependUsedByTrl.GetDependences();
        }
        #endregion

        #region static methods
        static Sql udfTrlSql;
        /// <summary>
        /// must be called prior to any other
        /// </summary>
        public static void Init()
        {
            // udfTrlSql must be filled here before GenerateData runs. Azure gets its own query
            // text at 10.25.
            udfTrlSql = new Sql(typeof(UdfTrl), "UdfTrl", "Get basic information about a function");
            udfTrlSql.Add(Quest.Toad.SqlServer.Query.Udfs.Udf2K, "SqlServer", "8.0");
            udfTrlSql.Add(Quest.Toad.SqlServer.Query.Udfs.Udf2005, "SqlServer", "9.0");
            udfTrlSql.Add(Quest.Toad.SqlServer.Query.Udfs.AzureUdf1_0, "SqlAzure", "10.25");
        }

        /// <summary>
        /// create a new udf trl
        /// </summary>
        /// <param name="conn">connection to wrap in the trl</param>
        /// <param name="database"></param>
        /// <param name="owner">owner of the udf</param>
        /// <param name="udfName">name to find</param>
        /// <returns>location</returns>
        public static string GetTrlLocation(IConnection conn, string database, string owner, string udfName)
        {
            // Extra[0] stays empty and Extra[1] holds the owner, matching the Parser.Extra[1]
            // reads elsewhere. For example, database Sales, owner dbo and name fnTotal give Type
            // UDF, Schema Sales, DatabaseObject fnTotal and Extra {"", "dbo"}.
            TrlParser tp = new TrlParser(conn.TypeTrl)
            {
                Type = "UDF",
                Schema = database,
                DatabaseObject = udfName,
                Extra = new[] { string.Empty, owner },
            };
            return tp.Trl;
        }
        /// <summary>
        /// get a udf trl
        /// </summary>
        /// <param name="conn">connection to wrap in the trl</param>
        /// <param name="database"></param>
        /// <param name="owner">owner of the udf</param>
        /// <param name="udfName">name to find</param>
        /// <returns>trl</returns>
        public static UdfTrl GetTrl(IConnection conn, string database, string owner, string udfName)
        {
            return new UdfTrl(GetTrlLocation(conn, database, owner, udfName), conn);
        }
        #endregion

        #region ITrlComment Members
        /// <summary>
        /// Returns the name of the function, as well as the SCHEMABINDING option if present
        /// </summary>
        public string Comment
        {
            get
            {
                // The comment is built once and then served from CachedComment. For a schema-bound
                // fnX it is "fnX", a newline, then "SCHEMABINDING".
                if (!HasCachedComment)
                {
                    string comment = this.Name;
                    if (this.SchemaBinding)
                        comment += Environment.NewLine + "SCHEMABINDING";
                    CachedComment = comment;
                }
                return CachedComment;
            }
        }
        #endregion

        #region ITrlExtraNotes Members
        public string Read()
        {
            // A fresh ExtendedProperty is the fallback, so when no MS_Description property exists
            // the value of that empty object is returned.
            ExtendedPropertiesPL propertyPL = new ExtendedPropertiesPL();
            ExtendedProperty columnProperty = new ExtendedProperty();
            ExtendedPropsObjectInfo infoObject = ExtendedPropsObjectInfo.GetFunctionInfo(this.Connection.Version,
                                        Parser.Schema, Parser.Extra[1], Parser.DatabaseObject);
            propertyPL.Initialize(EnumActionType.Alter, infoObject, Connection, false);
            if (propertyPL.Properties.Count > 0)
            {
                // The first property whose name matches is taken, and any later duplicates are
                // ignored.
                foreach (ExtendedProperty item in propertyPL.Properties)
                {
                    if (item.Name == ConstStrings.SqlPrincipal_MS_Description)
                    {
                        columnProperty = item;
                        break;
                    }
                }
            }
            return columnProperty.Value;
        }

        public void Write(string notes)
        {
            StringBuilder script = new StringBuilder();
            ExtendedPropsObjectInfo infoObject = ExtendedPropsObjectInfo.GetFunctionInfo(this.Connection.Version,
                                        Parser.Schema, Parser.Extra[1], Parser.DatabaseObject);
            Quest.Toad.SqlServer.Doe.Base.ScriptOptions options = new Quest.Toad.SqlServer.Doe.Base.ScriptOptions();
            // Batch separators are turned off so the database change and the property script run
            // as one statement through ExecuteStatement.
            options.BatchSeparatorEnabled = false;
            ScriptUtils.GetScriptChangeDB(Parser.Schema, script, options);
            // The script drops and recreates the description property with the new notes, after
            // switching to the function's database.
            script.Append(infoObject.DropCreateScript(ConstStrings.SqlPrincipal_MS_Description, notes, Connection));
            string sql = script.ToString();
            CommandResult result = ScriptEngineHelper.ExecuteStatement(ref sql, (Connection)Connection);
            // A failed execution is reported by rethrowing the exception that the command result
            // carries.
            if (result.Exception != null)
                throw result.Exception;
        }
        public string NotesDescription(ITrl trl)
        {
            // The caption reads as the property name, the localized "of" and the trl's
            // description, separated by spaces.
            return ConstStrings.SqlPrincipal_MS_Description + " " + Global.GetString(typeof(UdfTrl), "of") +
                    " " + trl.Description;
        }
        public bool NotesSupported
        {
            get
            {
                // Notes are turned off for Azure connections and on for every other type.
                if (Connection.Type.Equals("SqlAzure"))
                    return false;
                else
                    return true;
            }
        }

        public string NotesMenuCaption
        {
            get { return ConstStrings.SqlPrincipal_MS_Description; }
        }
        #endregion

    }
}
