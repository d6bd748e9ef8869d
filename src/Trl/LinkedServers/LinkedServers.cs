/*
 * Defines two TRL nodes for a SQL Server linked server: one queries its properties and one lists
 * its mapped logins. Each class keeps a static Sql definition that Init must create before
 * instances are built, since the constructors copy it into the node's Sql. The linked server name
 * travels in the TRL path's Schema slot and is passed back to the query as a SqlParameter. After
 * the properties query finishes, the handler relabels columns and rewrites flag values as
 * localized true/false text, which the Boolean properties then compare against.
 */
namespace Quest.Toad.SqlServer.Trl.LinkedServers
{
    using Quest.FastData;
    using Quest.Toad.Common;
    using Quest.Toad.Db;
    using Quest.Toad.SqlServer.Common;
    using Quest.Toad.SqlServer.Query;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Text;

    /// <summary>
    /// Shows the properties of one linked server as a single-row result and exposes each value as a
    /// typed property.
    /// </summary>
    public sealed class LinkedServerPropertiesTrl : BaseObjPropertiesTrl
    {
        #region Fields
        /// <summary>
        /// Shared by all instances; null until Init runs.
        /// </summary>
        private static Sql linkedServerPropsSql;
        #endregion
        #region Init()...
        /// <summary>
        /// Registers query variants for SqlServer versions 8.0, 9.0 and 10.0 under one Sql object,
        /// with 8.0 given to the constructor and the later two added.
        /// </summary>
        public static void Init()
        {
            linkedServerPropsSql = new Sql(typeof(LinkedServerPropertiesTrl), "LinkedServerProperties", "List Linked Server Properties", LinkedServers.LinkedServerProps2K, "SqlServer", "8.0");
            linkedServerPropsSql.Add(LinkedServers.LinkedServerProps2005, "SqlServer", "9.0");
            linkedServerPropsSql.Add(LinkedServers.LinkedServerProps2008, "SqlServer", "10.0");
        }
        #endregion
        #region GetTrlLocation()...
        /// <summary>
        /// Builds the TRL path with type LINKEDSERVER, the server name in Schema and PROPERTIES as
        /// the object; the constructor later reads the name back from Schema.
        /// </summary>
        public static string GetTrlLocation(IConnection connection, string sLinkedSerrverName)
        {
            TrlParser parser = new TrlParser(connection.TypeTrlPath);
            parser.Type = "LINKEDSERVER";
            parser.Schema = sLinkedSerrverName;
            parser.DatabaseObject = "PROPERTIES";
            return parser.ToString();

        }
        #endregion
        #region GetTrl()...
        /// <summary>
        /// Builds the path with GetTrlLocation and wraps it in a new node on the same connection.
        /// </summary>
        public static LinkedServerPropertiesTrl GetTrl(IConnection connection, string sLinkedSerrverName)
        {
            string trlstring = GetTrlLocation(connection, sLinkedSerrverName);
            LinkedServerPropertiesTrl trl = new LinkedServerPropertiesTrl(trlstring, connection);
            return trl;
        }
        #endregion

        #region Constructors
        public LinkedServerPropertiesTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            this.HelpFile = "TS20.chm";
            this.HelpTopic = "LinkedServers\\LinkedServersProperties.htm";
            this.Name = Strings.GetLocalizedName("Properties");
            this.Sql = linkedServerPropsSql;
            this.Parameters = new object[] { new SqlParameter("@Name", base.Parser.Schema) };
        }
        #endregion

        /// <summary>
        /// Runs only when the result has at least one column and one row; otherwise the base
        /// handler is not called from here.
        /// </summary>
        protected override void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable table = this.FastTable;
            if ((table != null) && ((table.Columns.Count > 0) && (((BaseRowCollection) table.Rows).Count > 0)))
            {
                table.BeginLoadData();
                // Captions are looked up through Global.GetString keyed by this type, so each
                // label can be localized.
                FastUtil.RenameCaption(table, "ProductName", Global.GetString(typeof(LinkedServerPropertiesTrl), "Product name"));
                FastUtil.RenameCaption(table, "ProviderName", Global.GetString(typeof(LinkedServerPropertiesTrl), "Provider"));
                FastUtil.RenameCaption(table, "DataSource", Global.GetString(typeof(LinkedServerPropertiesTrl), "Data source"));
                FastUtil.RenameCaption(table, "ProviderString", Global.GetString(typeof(LinkedServerPropertiesTrl), "Provider string"));
                FastUtil.RenameCaption(table, "Location", Global.GetString(typeof(LinkedServerPropertiesTrl), "Location"));
                FastUtil.RenameCaption(table, "Catalog", Global.GetString(typeof(LinkedServerPropertiesTrl), "Catalog"));
                FastUtil.RenameCaption(table, "IsCollationCompatible", Global.GetString(typeof(LinkedServerPropertiesTrl), "Collation compatible"));
                FastUtil.RenameCaption(table, "IsDataAccessEnabled", Global.GetString(typeof(LinkedServerPropertiesTrl), "Data access"));
                // IsRemoteLoginEnabled is captioned Rpc and IsRpcOutEnabled is captioned Rpc out.
                FastUtil.RenameCaption(table, "IsRemoteLoginEnabled", Global.GetString(typeof(LinkedServerPropertiesTrl), "Rpc"));
                FastUtil.RenameCaption(table, "IsRpcOutEnabled", Global.GetString(typeof(LinkedServerPropertiesTrl), "Rpc out"));
                FastUtil.RenameCaption(table, "UseRemoteCollation", Global.GetString(typeof(LinkedServerPropertiesTrl), "Use remote collation"));
                FastUtil.RenameCaption(table, "CollationName", Global.GetString(typeof(LinkedServerPropertiesTrl), "Collation name"));
                FastUtil.RenameCaption(table, "ConnectTimeout", Global.GetString(typeof(LinkedServerPropertiesTrl), "Connection timeout"));
                FastUtil.RenameCaption(table, "QueryTimeout", Global.GetString(typeof(LinkedServerPropertiesTrl), "Query timeout"));
                FastUtil.RenameCaption(table, "IsDistributor", Global.GetString(typeof(LinkedServerPropertiesTrl), "Distributor"));
                FastUtil.RenameCaption(table, "IsPublisher", Global.GetString(typeof(LinkedServerPropertiesTrl), "Publisher"));
                FastUtil.RenameCaption(table, "IsSubscriber", Global.GetString(typeof(LinkedServerPropertiesTrl), "Subscriber"));
                FastUtil.RenameCaption(table, "LazySchemaValidation", Global.GetString(typeof(LinkedServerPropertiesTrl), "Lazy schema validation"));
                // The transaction promotion column is renamed only for major version 10 or later;
                // on older servers it is left alone.
                if (base.Connection.Version.Major >= 10)
                {
                    FastUtil.RenameCaption(table, "IsRemProcTransactionPromotionEnabled", Global.GetString(typeof(LinkedServerPropertiesTrl), "Remote procedure transaction promotion"));
                }
                table.EndLoadData();
                // Only the first row is converted: each flag cell is cast to string, and "1"
                // becomes base.localizedTrue while any other string becomes base.localizedFalse.
                FastRow row = table.Rows[0];
                row["IsCollationCompatible"] = ((string) row["IsCollationCompatible"]).Equals("1") ? base.localizedTrue : base.localizedFalse;
                row["IsDataAccessEnabled"] = ((string) row["IsDataAccessEnabled"]).Equals("1") ? base.localizedTrue : base.localizedFalse;
                row["IsRemoteLoginEnabled"] = ((string) row["IsRemoteLoginEnabled"]).Equals("1") ? base.localizedTrue : base.localizedFalse;
                row["IsRpcOutEnabled"] = ((string) row["IsRpcOutEnabled"]).Equals("1") ? base.localizedTrue : base.localizedFalse;
                row["UseRemoteCollation"] = ((string) row["UseRemoteCollation"]).Equals("1") ? base.localizedTrue : base.localizedFalse;
                row["IsDistributor"] = ((string) row["IsDistributor"]).Equals("1") ? base.localizedTrue : base.localizedFalse;
                row["IsPublisher"] = ((string) row["IsPublisher"]).Equals("1") ? base.localizedTrue : base.localizedFalse;
                row["IsSubscriber"] = ((string) row["IsSubscriber"]).Equals("1") ? base.localizedTrue : base.localizedFalse;
                row["LazySchemaValidation"] = ((string) row["LazySchemaValidation"]).Equals("1") ? base.localizedTrue : base.localizedFalse;
                // Same version test as for the caption above, so this cell is converted only on
                // servers where its caption was renamed.
                if (base.Connection.Version.Major >= 10)
                {
                    row["IsRemProcTransactionPromotionEnabled"] = ((string) row["IsRemProcTransactionPromotionEnabled"]).Equals("1") ? base.localizedTrue : base.localizedFalse;
                }
                // The base handler runs last, after captions and values are converted.
                base.QueryDone_EventHandler(sender, e);
            }
        }

        #region Properties

        /// <summary>
        /// Each getter calls getProperties on first use while properties is still null, then reads
        /// one column by name and casts it; the string properties return the stored value as is.
        /// </summary>
        public string ProductName
        {
            get
            {
                if (this.properties == null)
                {
                    this.getProperties();
                }
                return (string) this.properties["ProductName"];
            }
        }


        /// <summary>
        /// The OleDb-prefixed properties read the ProviderName, DataSource, ProviderString,
        /// Location and Catalog columns.
        /// </summary>
        public string OleDbProviderName
        {
            get
            {
                if (this.properties == null)
                {
                    this.getProperties();
                }
                return (string) this.properties["ProviderName"];
            }
        }


        public string OleDbDataSource
        {
            get
            {
                if (this.properties == null)
                {
                    this.getProperties();
                }
                return (string) this.properties["DataSource"];
            }
        }


        public string OleDbProviderString
        {
            get
            {
                if (this.properties == null)
                {
                    this.getProperties();
                }
                return (string) this.properties["ProviderString"];
            }
        }


        public string OleDbLocation
        {
            get
            {
                if (this.properties == null)
                {
                    this.getProperties();
                }
                return (string) this.properties["Location"];
            }
        }


        public string OleDbCatalog
        {
            get
            {
                if (this.properties == null)
                {
                    this.getProperties();
                }
                return (string) this.properties["Catalog"];
            }
        }


        /// <summary>
        /// The Boolean getters return true only when the stored text equals localizedTrue, the form
        /// the query handler writes for a "1" flag; any other text gives false.
        /// </summary>
        public bool IsCollationCompatible
        {
            get
            {
                if (this.properties == null)
                {
                    this.getProperties();
                }
                return ((string) this.properties["IsCollationCompatible"]).Equals(base.localizedTrue);
            }
        }


        public bool IsDataAccessEnabled
        {
            get
            {
                if (this.properties == null)
                {
                    this.getProperties();
                }
                return ((string) this.properties["IsDataAccessEnabled"]).Equals(base.localizedTrue);
            }
        }


        public bool IsRemoteLoginEnabled
        {
            get
            {
                if (this.properties == null)
                {
                    this.getProperties();
                }
                return ((string) this.properties["IsRemoteLoginEnabled"]).Equals(base.localizedTrue);
            }
        }


        public bool IsRpcOutEnabled
        {
            get
            {
                if (this.properties == null)
                {
                    this.getProperties();
                }
                return ((string) this.properties["IsRpcOutEnabled"]).Equals(base.localizedTrue);
            }
        }


        public bool UseRemoteCollation
        {
            get
            {
                if (this.properties == null)
                {
                    this.getProperties();
                }
                return ((string) this.properties["UseRemoteCollation"]).Equals(base.localizedTrue);
            }
        }


        /// <summary>
        /// Read as a plain string; the query handler does not convert this column.
        /// </summary>
        public string CollationName
        {
            get
            {
                if (this.properties == null)
                {
                    this.getProperties();
                }
                return (string) this.properties["CollationName"];
            }
        }


        /// <summary>
        /// The column value must be a boxed int; the unboxing cast throws InvalidCastException for
        /// any other type, including a boxed long.
        /// </summary>
        public int ConnectTimeout
        {
            get
            {
                if (this.properties == null)
                {
                    this.getProperties();
                }
                return (int) this.properties["ConnectTimeout"];
            }
        }


        /// <summary>
        /// Same unboxing rule as ConnectTimeout.
        /// </summary>
        public int QueryTimeout
        {
            get
            {
                if (this.properties == null)
                {
                    this.getProperties();
                }
                return (int) this.properties["QueryTimeout"];
            }
        }


        public bool IsDistributor
        {
            get
            {
                if (this.properties == null)
                {
                    this.getProperties();
                }
                return ((string) this.properties["IsDistributor"]).Equals(base.localizedTrue);
            }
        }


        public bool IsPublisher
        {
            get
            {
                if (this.properties == null)
                {
                    this.getProperties();
                }
                return ((string) this.properties["IsPublisher"]).Equals(base.localizedTrue);
            }
        }


        public bool IsSubscriber
        {
            get
            {
                if (this.properties == null)
                {
                    this.getProperties();
                }
                return ((string) this.properties["IsSubscriber"]).Equals(base.localizedTrue);
            }
        }


        public bool LazySchemaValidation
        {
            get
            {
                if (this.properties == null)
                {
                    this.getProperties();
                }
                return ((string) this.properties["LazySchemaValidation"]).Equals(base.localizedTrue);
            }
        }


        /// <summary>
        /// On servers below major version 10 this returns false without calling getProperties.
        /// </summary>
        public bool IsRemProcTransactionPromotionEnabled
        {
            get
            {
                if (base.Connection.Version.Major >= 10)
                {
                    if (this.properties == null)
                    {
                        this.getProperties();
                    }
                    return ((string)this.properties["IsRemProcTransactionPromotionEnabled"]).Equals(base.localizedTrue);
                }
                return false;
            }
        }
        #endregion
    }

    /// <summary>
    /// Lists the logins mapped to one linked server, again taking the server name from the TRL
    /// Schema slot.
    /// </summary>
    public sealed class LinkedServerLoginsTrl : FilteredSqlTrl
    {
        #region Fields
        /// <summary>
        /// Set by Init and assigned to every instance in the constructor.
        /// </summary>
        private static Sql s_sql;
        #endregion
        #region Init()...
        /// <summary>
        /// Registers the query for SqlServer 8.0 and adds a 9.0 variant.
        /// </summary>
        public static void Init()
        {
            s_sql = new Sql(typeof(LinkedServerLoginsTrl), "LinkedServerLogins", "Mapped Logins of a Linked Server",
                LinkedServers.LinkedServerLogins2K, "SqlServer", "8.0");
            s_sql.Add(LinkedServers.LinkedServerLogins2005, "SqlServer", "9.0");
        }
        #endregion
        #region GetLinkedServerLoginsTrl()...
        /// <summary>
        /// Builds the path from the connection's parser with type LINKEDSERVER and the server name
        /// as Schema, then appends "/LinkedServerLoginsTrl"; the concatenation turns the parser
        /// into its string form.
        /// </summary>
        public static LinkedServerLoginsTrl GetLinkedServerLoginsTrl(IConnection connection, string sLinkedServerName)
        {
            TrlParser parser = TrlHelper.GetParser(connection);

            parser.Type = "LINKEDSERVER";
            parser.Schema = sLinkedServerName;            

            LinkedServerLoginsTrl trlaslainer = new LinkedServerLoginsTrl(parser + "/" + typeof(LinkedServerLoginsTrl).Name, connection);            
            
            return trlaslainer;
        }
        #endregion
        #region Constructors...

        public LinkedServerLoginsTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            this.Sql = s_sql;

            // Filled from Parser.Schema, so a TRL built by GetLinkedServerLoginsTrl passes the
            // server name into the query.
            SqlParameter paramObjectName = new SqlParameter("@LinkedServerName", base.Parser.Schema);

            this.Parameters = new object[] { paramObjectName };
        }
        #endregion
    }

}
