using System;
using System.Data;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Processing;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Defaults
{
    /// <summary>
    /// Summary description for DefaultListTrl
    /// </summary>
    public sealed class DefaultListTrl : LhsListInSchemaSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="trl">The location</param>
        /// <param name="conn"></param>
        public DefaultListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // The statement text is chosen per server version from defaultListSql, so Init must
            // have run before any instance is built or Sql is set to null.
            Sql = defaultListSql;

            // The list query is scoped by the database name held in the locator's schema part; a
            // null schema is passed through unchanged.
            Parameters = new object[] { new SqlParameter("@DatabaseName", Parser.Schema) };
        }
        #endregion

        #region ILocatable Members

        /// <summary>
        /// Get the display lable for this TRL only(no children)
        /// </summary>
        public override string Name
        {
            get { return Common.Strings.GetLocalizedName("Defaults"); }
        }

        /// <summary>
        /// The name to display for the tab
        /// </summary>
        public override string Description
        {
            get 
            {
                // Without a database name the tab falls back to the base description rather than
                // printing a trailing blank.
                if (this.Parser.Schema == null)
                    return base.Description;
                else
                    return Global.GetString(typeof(DefaultListTrl), "{0} {1}", Name, this.Parser.Schema);
            }
            set { base.Description = value; }
        }

        #endregion

        #region SqlTrl Abstract Class Support
        /// <summary>
        /// Wraps the object in the appropriate Data Cache and returns the result.
        /// We are expecting a FastDataTable returned by the ExecuteQuery method,
        /// so we need to create a list cache.
        /// </summary>
        /// <param name="data">The native data object that needs to be wrapped.</param>
        /// <returns>The live cache object which wraps the native data object.</returns>
        protected override object EncapsulateData(object data)
        {
            return new SqlServerListCache(this, data);
        }

        /// <summary>
        /// This function is used by LhsTrl to generate each TRL as a node in the tree.
        /// </summary>
        /// <param name="row">The row containing the data.</param>
        protected override ITrl CreateTrl(FastRow row)
        {
            TrlParser parser = new TrlParser(this);
            // The row must carry "Name" and "Owner" columns as strings; a DBNull value makes these
            // casts throw.
            parser.DatabaseObject = (string)(row["Name"]);
            // The owner goes in the second slot of Extra, and the first slot is left empty.
            parser.Extra = new string[2] { string.Empty, (string)(row["Owner"]) };
            return new DefaultTrl(parser.Trl, Connection);
        }
        #endregion

        /// <summary>
        /// Supplies the list of extra columns that could be included on this RHS tab
        /// </summary>
        public override System.Collections.Generic.List<TrlExtraColumn> ExtraColumnsAvailable
        {
            get
            {
                // Columns are appended to whatever list the base returns, after its own entries.
                System.Collections.Generic.List<Quest.Toad.Trl.TrlExtraColumn> availableColumns = base.ExtraColumnsAvailable;
                // Major version 9 and above expose create_date and modify_date; older servers only
                // have crdate and no modification date.
                if (Connection.Version.Major >= 9)
                {
                    availableColumns.Add(new Quest.Toad.Trl.SimpleExtraColumn(Global.GetString(typeof(DefaultListTrl), "Creation Date"), "create_date"));
                    availableColumns.Add(new Quest.Toad.Trl.SimpleExtraColumn(Global.GetString(typeof(DefaultListTrl), "Modification Date"), "modify_date"));
                }
                else
                {
                    availableColumns.Add(new Quest.Toad.Trl.SimpleExtraColumn(Global.GetString(typeof(DefaultListTrl), "Creation Date"), "crdate"));
                }
                return availableColumns;
            }
        }

        /// <summary>
        /// Returns the filter info type to be used when filtering this TRL.
        /// </summary>
        public override Type FilterInfoType
        {
            get 
            {
                //this test is for 2000 vs 2005   
                if (Connection.Version.Major >= 9)
                    return typeof(SqlServer2005FilterInfo);
                else
                    return typeof(SqlServer2KFilterInfo);
            }
        }

        #region ITrlImages Members
        public int ImageIndex
        {
            get { return (int)AppImages.Defaults; }
        }

        public int SelectedImageIndex
        {
            get { return ImageIndex; }
        }

        public int StateImageIndex
        {
            // -1 means no state image.
            get { return -1; }
        }
        #endregion


        #region ITrlSchema Members

        public bool InSchema
        {
            get { return true; }
        }

        #endregion

        #region ITrlHelpTopic Members
        public string ParentDescription { get { return "Programmability"; } }
        public string SubFolder { get { return null; } }

        public string HelpTopic
        {
            get { return "Defaults\\Defaults.htm"; }
        }

        public string HelpFile
        {
            get { return "TS20.chm"; }
        }
        #endregion

        #region SQL Statement initialization
        internal static Sql defaultListSql;
        /// <summary>
        /// This method creates and initializes the SQL statements used to support
        ///    live data.
        /// </summary>
        public static void Init()
        {
            // The 8.0 text is registered first and the 9.0 text is added as a variant, so a
            // connection picks the statement matching its server version.
            defaultListSql = new Sql(typeof(DefaultListTrl), "ListDefaults",
                "List Defaults", Quest.Toad.SqlServer.Query.Defaults.DefaultList2K, "SqlServer", "8.0");
            defaultListSql.Add(Quest.Toad.SqlServer.Query.Defaults.DefaultList2005, "SqlServer", "9.0");
        }
        #endregion

        /// <summary>
        /// Builds a locator from the connection's type locator with the DEFAULT type and the
        /// database name in the schema slot.
        /// </summary>
        public static DefaultListTrl GetDefaultListTrl(IConnection connection, string databaseName)
        {
            TrlParser p = new TrlParser(connection.TypeTrl);
            p.Type = ObjectTypesEnum.DEFAULT.ToString();
            p.Schema = databaseName;
            return new DefaultListTrl(p.Trl, connection);
        }
    }
}
