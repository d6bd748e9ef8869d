namespace Quest.Toad.SqlServer.Trl.Views
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text;
    using System.Windows.Forms;
    using System.ComponentModel;

    using Quest.FastData;
    using Quest.Toad.Cache;
    using Quest.Toad.Db;
    using Quest.Toad.Grid.Vertical;
    using Quest.Toad.Norlera;
    using ViewPropertiesQueries = Quest.Toad.SqlServer.Query.Views;
    using Quest.Toad.Trl;
    using Quest.Toad.Util;

    using Quest.Toad.SqlServer.Common;
    using Quest.Toad.SqlServer.Doe.Common;

    


    /// <summary>
    /// Trl for use to display View Properties
    /// </summary>
    public sealed class ViewPropertiesTrl : BaseObjPropertiesTrl
    {
        #region Data Members
        /// <summary>
        /// List of all Sql statements used by this Trl
        /// </summary>
        /// 
        private static Sql viewPropertiesSql;
        #endregion

        #region Constructors
        /// <summary>
        /// Default ViewPropertiesTrl Constructor
        /// </summary>
        /// <param name="trl">Trl for ViewProperties.</param>
        /// <param name="conn">The connection to use</param>
        public ViewPropertiesTrl(string trl, IConnection conn)
            : base(trl, conn, new ShowTrlCallback(CreateControl))
        {
            this.HelpFile = "TS20.chm";
            this.HelpTopic = "Views\\Define_View_Properties.htm";

            this.Name = Strings.GetLocalizedName("Properties");

            this.Sql = viewPropertiesSql;
            // Extra[1] of the parsed location is passed as the owner parameter.
            this.Parameters = new Object[]
                { new SqlParameter("@DatabaseName", this.Parser.Schema),
                  new SqlParameter("@Name", this.Parser.DatabaseObject),
                  new SqlParameter("@Owner", this.Parser.Extra[1]) };
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Managed the QueryDone event.
        /// </summary>
        /// <param name="sender">The originating object</param>
        /// <param name="e">EventArgs</param>
        protected override void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable propertyTable = this.FastTable;

            // Nothing is converted when the query returns no table, no columns or no rows.
            if (propertyTable != null && propertyTable.Columns.Count > 0 && propertyTable.Rows.Count > 0)
            {
                // Row values are rewritten in place below, so loading is suspended until the base
                // handler has run.
                propertyTable.BeginLoadData();

                // change captions for better readability
                FastUtil.RenameCaption(propertyTable, "ViewID", Global.GetString(typeof(ViewPropertiesTrl),"ID"));
                FastUtil.RenameCaption(propertyTable, "Name", Global.GetString(typeof(ViewPropertiesTrl),"Name"));
                
                // the column "Schema" has name "Owner" in in SQL-Server 2000 and earlier                
                if (this.Connection.Version.Major >= 9)
                {
                    FastUtil.RenameCaption(propertyTable, "Schema", Global.GetString(typeof(ViewPropertiesTrl),"Schema"));
                }
                else
                {
                    FastUtil.RenameCaption(propertyTable, "Schema", Global.GetString(typeof(ViewPropertiesTrl),"Owner"));
                }

                FastUtil.RenameCaption(propertyTable, "DateCreated", Global.GetString(typeof(ViewPropertiesTrl),"Creation date"));
                FastUtil.RenameCaption(propertyTable, "SystemObject", Global.GetString(typeof(ViewPropertiesTrl),"System view"));

                FastUtil.RenameCaption(propertyTable, "AnsiNullsStatus", Global.GetString(typeof(ViewPropertiesTrl),"Setting of ANSI_NULLS at creation time"));
                FastUtil.RenameCaption(propertyTable, "QuotedIdentifierStatus", Global.GetString(typeof(ViewPropertiesTrl),"Setting of QUOTED_IDENTIFIER at creation time"));
                FastUtil.RenameCaption(propertyTable, "IsSchemaBound", Global.GetString(typeof(ViewPropertiesTrl),"Schema bound"));
                FastUtil.RenameCaption(propertyTable, "IsEncrypted", Global.GetString(typeof(ViewPropertiesTrl),"Encrypted"));

                FastUtil.RenameCaption(propertyTable, "Indexable", Global.GetString(typeof(ViewPropertiesTrl),"Indexable"));
                FastUtil.RenameCaption(propertyTable, "HasIndex", Global.GetString(typeof(ViewPropertiesTrl),"Has index"));
                FastUtil.RenameCaption(propertyTable, "WithCheckOption", Global.GetString(typeof(ViewPropertiesTrl),"WITH CHECK OPTION specified for the view"));

                FastUtil.RenameCaption(propertyTable, "Replicated", Global.GetString(typeof(ViewPropertiesTrl),"Replicated"));

                // Definition is hidden from the grid but still filled in below for the Definition
                // property.
                FastUtil.HideColumn(propertyTable, "Definition");

                // the column "DateModified" does not exist in SQL-Server 2000 and earlier
                if (Connection.Version.Major >= 9)
                {
                    FastUtil.RenameCaption(propertyTable, "DateModified", Global.GetString(typeof(ViewPropertiesTrl),"Modification date"));
                    FastUtil.RenameCaption(propertyTable, "ReturnsViewMetadata", Global.GetString(typeof(ViewPropertiesTrl),"VIEW_METADATA option specified for view"));
                    FastUtil.RenameCaption(propertyTable, "HasReplicationFilter", Global.GetString(typeof(ViewPropertiesTrl),"Has replication filter"));
                }
                else
                {
                    FastUtil.HideColumn(propertyTable, "SortColumn");
                }

                // Only the first row holds the properties; on older servers further rows only
                // carry definition pieces.
                FastRow row = propertyTable.Rows[0];

                // convert integers to strings "TRUE", "FALSE", "UNKNOWN" ( SetBits( )... )
                row["SystemObject"] = ((string)row["SystemObject"]).Equals("1") ? this.localizedTrue : this.localizedFalse;

                // A null flag becomes the reading error text; the EnumBoolUnavailable properties
                // below give Unavailable only when the value is null or empty.
                if (!((object)row["AnsiNullsStatus"]).Equals(System.DBNull.Value))
                {
                    row["AnsiNullsStatus"] = ((string)row["AnsiNullsStatus"]).Equals("1") ? this.localizedTrue : this.localizedFalse;
                }
                else
                {
                    row["AnsiNullsStatus"] = this.propertyReadingError;
                }

                if (!((object)row["QuotedIdentifierStatus"]).Equals(System.DBNull.Value))
                {
                    row["QuotedIdentifierStatus"] = ((string)row["QuotedIdentifierStatus"]).Equals("1") ? this.localizedTrue : this.localizedFalse;
                }
                else
                {
                    row["QuotedIdentifierStatus"] = this.propertyReadingError;
                }

                if (!((object)row["IsSchemaBound"]).Equals(System.DBNull.Value))
                {
                    row["IsSchemaBound"] = ((string)row["IsSchemaBound"]).Equals("1") ? this.localizedTrue : this.localizedFalse;
                }
                else
                {
                    row["IsSchemaBound"] = this.propertyReadingError;
                }
            
                row["IsEncrypted"] = ((string)row["IsEncrypted"]).Equals("1") ? this.localizedTrue : this.localizedFalse;
                if (!((object)row["Indexable"]).Equals(System.DBNull.Value))
                {
                    row["Indexable"] = ((string)row["Indexable"]).Equals("1") ? this.localizedTrue : this.localizedFalse;
                }
                else
                {
                    row["Indexable"] = this.propertyReadingError;
                }

                if (!((object)row["HasIndex"]).Equals(System.DBNull.Value))
                {
                    row["HasIndex"] = ((string)row["HasIndex"]).Equals("1") ? this.localizedTrue : this.localizedFalse;
                }
                else
                {
                    row["HasIndex"] = this.propertyReadingError;
                }

                row["Replicated"] = ((string)row["Replicated"]).Equals("1") ? this.localizedTrue : this.localizedFalse;

                if (Connection.Version.Major >= 9)
                {
                    row["ReturnsViewMetadata"] = ((string)row["ReturnsViewMetadata"]).Equals("1") ? this.localizedTrue : this.localizedFalse;
                    row["HasReplicationFilter"] = ((string)row["HasReplicationFilter"]).Equals("1") ? this.localizedTrue : this.localizedFalse;
                    row["WithCheckOption"] = ((string)row["WithCheckOption"]).Equals("1") ? this.localizedTrue : this.localizedFalse;
                }
                else
                {
                    // For an encrypted view on older servers the definition is blanked and WITH
                    // CHECK OPTION is reported as false without parsing.
                    if (((string)row["IsEncrypted"]).Equals(this.localizedTrue))
                    {
                        row["Definition"] = string.Empty;
                        row["WithCheckOption"] = this.localizedFalse;
                    }
                    else
                    {
                        // The definition is stored in pieces across rows; sorting descending by
                        // SortColumn sets the order in which they are joined.
                        propertyTable.SortDirection = ListSortDirection.Descending;
                        propertyTable.SortColumn = propertyTable.Columns["SortColumn"];

                        StringBuilder builder = new StringBuilder();

                        foreach (FastRow definitionRow in propertyTable)
                        {
                            builder.Append((string)definitionRow["Definition"]);
                        }

                        string definition = builder.ToString();
                        row["Definition"] = definition;

                        // On older servers WITH CHECK OPTION is not a column, so it is found by
                        // parsing the joined definition.
                        row["WithCheckOption"] =
                            Doe.Common.QP5Parser.QP5Parser.IsViewWithCheckOption(definition)
                            ? this.localizedTrue
                            : this.localizedFalse;
                    }
                }

                // The base handler runs after all values are converted and before loading resumes.
                base.QueryDone_EventHandler(sender, e);

                propertyTable.EndLoadData();
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the ID of the View
        /// </summary>
        /// <value>An integer that uniquely identifies the View.</value>
        public int ID
        {
            get
            {
                // Properties are loaded lazily on first access; each getter below does the same
                // check.
                if (null == this.properties)
                {
                    this.getProperties();
                }

                // The cast throws if ViewID is null.
                return (int)this.properties["ViewID"];
            }
        }

        /// <summary>
        /// Gets the name of the View
        /// </summary>
        /// <value>A string containing the View name.</value>
        public string ViewName
        {
            get
            {
                if (null == this.properties)
                {
                    this.getProperties();
                }

                return (string)this.properties["Name"];
            }
        }

        /// <summary>
        /// Gets the schema for this View
        /// </summary>
        /// <value>A string containing the View schema.</value>
        public string Schema
        {
            get
            {
                if (null == this.properties)
                {
                    this.getProperties();
                }

                return (string)this.properties["Schema"];
            }
        }

        /// <summary>
        /// Gets the date the View was created
        /// </summary>
        /// <value>A DateTime containing the date the View was created</value>
        public DateTime DateCreated
        {
            get
            {
                if (null == this.properties)
                {
                    this.getProperties();
                }

                return (DateTime)this.properties["DateCreated"];
            }
        }

        /// <summary>
        /// Gets the date the View was last modified
        /// </summary>
        /// <value>A DateTime containing the last modification date</value>
        public DateTime DateModified
        {
            get
            {
                if (null == this.properties)
                {
                    this.getProperties();
                }

                // Servers before version 9 return no DateModified column.
                return (DateTime)this.properties["DateModified"];
            }
        }

        /// <summary>
        /// Gets the system view flag
        /// </summary>
        /// <value>A bloolean value that is true if this View is a system view, false otherwise</value>
        public bool SystemView
        {
            get
            {
                if (null == this.properties)
                {
                    this.getProperties();
                }

                // True only when the stored text equals the localized true text set in the query
                // handler.
                return ((string)this.properties["SystemObject"]).Equals(this.localizedTrue);
            }
        }

        /// <summary>
        /// Gets the use ANSI nulls flag
        /// </summary>
        /// <value>EnumBoolUnavailable that is true if this objuect was created with use ANSI nulls
        /// false if it wasn't and Unavilable is compatibility level is below 90</value>
        public EnumBoolUnavailable AnsiNullsStatus
        {
            get
            {
                if (null == this.properties)
                {
                    this.getProperties();
                }

                // The reading error text for a null flag is neither empty nor the true text, so it
                // yields False rather than Unavailable.
                if (!string.IsNullOrEmpty((string)this.properties["AnsiNullsStatus"]))
                {
                    if (((string)this.properties["AnsiNullsStatus"]).Equals(this.localizedTrue))
                    {
                        return EnumBoolUnavailable.True;
                    }
                    else
                    {
                        return EnumBoolUnavailable.False;
                    }
                }
                else
                {
                    return EnumBoolUnavailable.Unavailable;
                }
            }
        }

        /// <summary>
        /// Gets the quoted identifier flag
        /// </summary>
        /// <value>EnumBoolUnavailable that is true if this View was created with the QUOTED_IDENTIFIER setting 
        /// in effect, false otherwise and Unavilable is compatibility level is below 90</value>
        public EnumBoolUnavailable QuotedIdentifierStatus
        {
            get
            {
                if (null == this.properties)
                {
                    this.getProperties();
                }

                if (!string.IsNullOrEmpty((string)this.properties["QuotedIdentifierStatus"]))
                {
                    if (((string)this.properties["QuotedIdentifierStatus"]).Equals(this.localizedTrue))
                    {
                        return EnumBoolUnavailable.True;
                    }
                    else
                    {
                        return EnumBoolUnavailable.False;
                    }
                }
                else
                {
                    return EnumBoolUnavailable.Unavailable;
                }
            }
        }

        /// <summary>
        /// Gets the schema bound flag
        /// </summary>
        /// <value>EnumBoolUnavailable that is true if this View is created with SCHEMABINDING, false if not 
        /// and Unavilable is compatibility level is below 90</value>
        public EnumBoolUnavailable IsSchemaBound
        {
            get
            {
                if (null == this.properties)
                {
                    this.getProperties();
                }

                if (!string.IsNullOrEmpty((string)this.properties["IsSchemaBound"]))
                {
                    if (((string)this.properties["IsSchemaBound"]).Equals(this.localizedTrue))
                    {
                        return EnumBoolUnavailable.True;
                    }
                    else
                    {
                        return EnumBoolUnavailable.False;
                    }
                }
                else
                {
                    return EnumBoolUnavailable.Unavailable;
                }
            }
        }

        /// <summary>
        /// Gets the encrypted flag
        /// </summary>
        /// <value>A boolean value that is true if this View is was created WITH ENCRYPTION, false if not</value>
        public bool IsEncrypted
        {
            get
            {
                if (null == this.properties)
                {
                    this.getProperties();
                }

                return ((string)this.properties["IsEncrypted"]).Equals(this.localizedTrue);
            }
        }

        /// <summary>
        /// Gets the indexable flag
        /// </summary>
        /// <value>EnumBoolUnavailable that is true if this View is indexble; i.e. can have indexes defined on the view, false if not</value>
        public EnumBoolUnavailable Indexable
        {
            get
            {
                if (null == this.properties)
                {
                    this.getProperties();
                }

                if (!string.IsNullOrEmpty((string)this.properties["Indexable"]))
                {
                    if (((string)this.properties["Indexable"]).Equals(this.localizedTrue))
                    {
                        return EnumBoolUnavailable.True;
                    }
                    else
                    {
                        return EnumBoolUnavailable.False;
                    }
                }
                else
                {
                    return EnumBoolUnavailable.Unavailable;
                }
            }
        }

        /// <summary>
        /// Gets the has index flag
        /// </summary>
        /// <value>EnumBoolUnavailable that is true if this View has indexes, false if not</value>
        public EnumBoolUnavailable HasIndex
        {
            get
            {
                if (null == this.properties)
                {
                    this.getProperties();
                }

                if (!string.IsNullOrEmpty((string)this.properties["HasIndex"]))
                {
                    if (((string)this.properties["HasIndex"]).Equals(this.localizedTrue))
                    {
                        return EnumBoolUnavailable.True;
                    }
                    else
                    {
                        return EnumBoolUnavailable.False;
                    }
                }
                else
                {
                    return EnumBoolUnavailable.Unavailable;
                }
            }
        }

        /// <summary>
        /// Gets the VIEW_METADATA option flag
        /// </summary>
        /// <value>A boolean value that is true if this View was created with VIEW_METADATA, false if not</value>
        public bool ReturnsViewMetadata
        {
            get
            {
                if (null == this.properties)
                {
                    this.getProperties();
                }

                // Only filled in for version 9 and later servers; the column is absent before
                // that.
                return ((string)this.properties["ReturnsViewMetadata"]).Equals(this.localizedTrue);
            }
        }

        /// <summary>
        /// Gets the with check option flag
        /// </summary>
        /// <value>A boolean value that is true if this View was created WITH CHECK OPTION, false if not</value>
        public bool WithCheckOption
        {
            get
            {
                if (null == this.properties)
                {
                    this.getProperties();
                }

                return ((string)this.properties["WithCheckOption"]).Equals(this.localizedTrue);
            }
        }

        /// <summary>
        /// Gets the replicated flag
        /// </summary>
        /// <value>A boolean value that is true if this view is replicated, false if not</value>
        public bool Replicated
        {
            get
            {
                if (null == this.properties)
                {
                    this.getProperties();
                }

                return ((string)this.properties["Replicated"]).Equals(this.localizedTrue);
            }
        }

        /// <summary>
        /// Gets the has_replication_filter flag
        /// </summary>
        /// <value>A boolean value that is true if this view has a replication filter, false if not</value>
        public bool HasReplicationFilter
        {
            get
            {
                if (null == this.properties)
                {
                    this.getProperties();
                }

                return ((string)this.properties["HasReplicationFilter"]).Equals(this.localizedTrue);
            }
        }

        /// <summary>
        /// Gets the definition of the View
        /// </summary>
        /// <value>A string containing the View definition.</value>
        public string Definition
        {
            get
            {
                if (null == this.properties)
                {
                    this.getProperties();
                }

                return (string)this.properties["Definition"];
            }
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Called by the trl manager to create the Trl Control.
        /// </summary>
        /// <param name="trl">The trl object requesting the create</param>
        /// <param name="oldControl">Will contain the already created control (if present)</param>
        /// <returns>Control used to display trl data</returns>
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            BasePropertyViewControl control = BasePropertyViewControl.CheckControl(trl, oldControl);

            // The control may be reused, so old categories and fields are cleared before
            // rebuilding.
            control.Categories.Clear();
            control.Fields.Clear();

            VerticalGridCategory descriptionCategory = control.Categories.Add(Global.GetString(typeof(ViewPropertiesTrl),"Description"));
            VerticalGridCategory optionsCategory = control.Categories.Add(Global.GetString(typeof(ViewPropertiesTrl),"Options"));
            VerticalGridCategory replicationCategory = control.Categories.Add(Global.GetString(typeof(ViewPropertiesTrl),"Replication"));

            // Fields added without a category fall under Options.
            control.DefaultCategory = optionsCategory;

            control.Fields.Add("ViewID", descriptionCategory);
            control.Fields.Add("Name", descriptionCategory);
            control.Fields.Add("Schema", descriptionCategory);
            control.Fields.Add("DateCreated", descriptionCategory);
            // DateModified and the metadata and replication filter fields are added for every
            // server version.
            control.Fields.Add("DateModified", descriptionCategory);
            control.Fields.Add("SystemObject", descriptionCategory);

            control.Fields.Add("Indexable", optionsCategory);
            control.Fields.Add("HasIndex", optionsCategory);
            control.Fields.Add("IsEncrypted", optionsCategory);
            control.Fields.Add("IsSchemaBound", optionsCategory);
            control.Fields.Add("ReturnsViewMetadata", optionsCategory);
            control.Fields.Add("WithCheckOption", optionsCategory);
            control.Fields.Add("QuotedIdentifierStatus", optionsCategory);
            control.Fields.Add("AnsiNullsStatus", optionsCategory);

            control.Fields.Add("Replicated", replicationCategory);
            control.Fields.Add("HasReplicationFilter", replicationCategory);

            control.Trl = trl;

            return control;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Initialization of internal static SQL statements
        /// </summary>
        new public static void Init()
        {
            // The 2005 query is registered for version 9.0, the 2000 query for 8.0 and a separate
            // query for Azure; the base picks one by connection version.
            viewPropertiesSql =
                new Sql(
                typeof(ViewPropertiesTrl), "ListViewProperties", "List View Properties",
                ViewPropertiesQueries.ViewProperties2005, "SqlServer", "9.0");

            viewPropertiesSql.Add(ViewPropertiesQueries.ViewProperties2K, "SqlServer", "8.0");
            viewPropertiesSql.Add(ViewPropertiesQueries.AzureViewProperties1_0, "SqlAzure", "10.25");
        }

        /// <summary>
        /// Return ViewPropertiesTrl to be used on all Views
        /// </summary>
        /// <param name="conn">The connection used</param>
        /// <param name="database">The database name</param>
        /// <param name="schema">The schema name (owner)</param>
        /// <param name="view">The view name</param>
        /// <returns>The properties trl for the view</returns>
        public static ViewPropertiesTrl GetViewPropertiesTrl(IConnection conn, string database, string schema, string view)
        {
            // The properties location is the view location followed by "/PROPERTIES".
            string trl = ViewTrl.GetViewTrlLocation(conn, database, schema, view) + "/PROPERTIES";
            return new ViewPropertiesTrl(trl, conn);
        }
        #endregion
    }
}
