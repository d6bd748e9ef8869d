using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Util;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Doe.Common;


namespace Quest.Toad.SqlServer.Trl.Views
{
    /// <summary>
    /// Represents a list of views (Trl type &quot;VIEW&quot;).
    /// </summary>
    public sealed class ViewListTrl : LhsListInSchemaSqlTrl, ITrlHelpTopic, ITrlListSource, ITrlHasColumnList, ITrlImages
    {
        /// <summary>
        /// Creates a new ViewListTrl.
        /// </summary>
        /// <param name="trl">Trl text for view list (i.e. <tt>"[VIEW]"</tt>)</param>
        /// <param name="conn">The connection upon which this object's data resides</param>
        public ViewListTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // The SQL text comes from the ListViews registrations in Init, which pick a query by
            // connection type and version.
            Sql = CommonSql.ListViews;
            Parameters = new object[] {
                new SqlParameter("@DatabaseName", Parser.Schema) };
        }

		/// <summary>
		/// Gets this TRL's name as displayed in Toad's UI.
		/// </summary>
        public override string Name
        {
            get
            {
                return Common.Strings.GetLocalizedName("Views");
            }
        }

		/// <summary>
		/// Gets the TRL's description, suitable for displaying to a user.
		/// </summary>
        public override string Description
        {
            get
            {
                if (Parser.Schema == null)
                    return base.Description;
                return Global.GetString(typeof(ViewListTrl), "{0} {1}", Name, Parser.Schema);
            }
            set
            {
                base.Description = value;
            }
        }

        // Needed for hooking ViewListTrl to ViewTrl, to be able to 
        // refresh and filter "Views" in Data Provider
        protected override object EncapsulateData(object data)
        {
            return new Quest.Toad.SqlServer.LiveCache.ViewListCache(this, data);
        }

        protected override ToadDataAdapter CreateAdapter(System.Data.IDbConnection connection, FilterInfo filterInfo, bool countOnly)
        {
            // The system-object filter is forced only when the caller gives no active filter and
            // the setting hides system objects; an explicit filter is used as it is.
            if ((filterInfo == null || filterInfo.Unfiltered) && false == SqlServerSettings.Instance.ShowSystemObjects)
            {
                SimpleFilterInfo filterInfoSys = null;

                // Major version 9 and later use the 2005 catalog filter, and older servers use the
                // 2000 filter, to match the query versions registered in Init.
                if (Connection.Version.Major >= 9)
                {
                    filterInfoSys = new SysObject2005FilterInfo();
                }
                else
                {
                    filterInfoSys = new SysObject2KFilterInfo();
                }

                filterInfoSys.ShowSystemObjects = false;
                // AND is enote needed to avoid OR in filter criteria
                filterInfoSys.CriteriaType = FilterCriteriaType.And;
                // The filter is wrapped as fixed so the hidden system objects cannot be cleared by
                // the user's own filter.
                filterInfo = new FixedFilterInfo(filterInfoSys);
            }
            return base.CreateAdapter(connection, filterInfo, countOnly);
        }

        /// <summary>
        /// Gets the names of columns to expose as extra columns in column selection dialogs (view and
        /// chooser).
        /// </summary>
        public override List<TrlExtraColumn> ExtraColumnsAvailable
        {
            get
            {
                // The base columns come first and version-specific ones are added after them, so
                // the order of the base entries does not change.
                List<TrlExtraColumn> list = base.ExtraColumnsAvailable;
                if (Connection.Version.Major >= 9)
                {
                    list.Add(new SimpleExtraColumn(Global.GetString(typeof(ViewListTrl), "Creation Date"), "create_date", false));
                    list.Add(new SimpleExtraColumn(Global.GetString(typeof(ViewListTrl), "Modification Date"), "modify_date", false));

                    // The MS_Description column reads extended properties through an eprop join,
                    // which is left out for Azure connections.
                    if (false == Common.Utils.IsAzure(Connection))
                    {
                        list.Add(new SimpleExtraColumn(Global.GetString(typeof(ViewListTrl), "MS_Description"), "ISNULL(eprop.[value], '')", false));
                    }
                }
                else
                {
                    // Servers before major version 9 expose only the creation date, in the crdate
                    // column.
                    list.Add(new SimpleExtraColumn(Global.GetString(typeof(ViewListTrl), "Creation Date"), "crdate", false));
                }
                return list;
            }
        }

        /// <summary>
        /// Creates a ViewTrl given a <tt>FastRow</tt> from the result set plus columns added using
        /// <see cref="P:Quest.Toad.Trl.TrlBasic.ExtraColumnsDisplayed"/> and a TrlParser.
        /// </summary>
        /// <param name="row">A row from the result set retrieved by this object</param>
        /// <returns>A TRL based upon the information from row[ ] and extra columns</returns>
        protected override ITrl CreateTrl(Quest.FastData.FastRow row)
        {
            TrlParser tp = new TrlParser(this);
            // Row layout depends on the ListViews queries: 0 is the name, 1 the owner or schema, 2
            // system, 3 encrypted, 4 schema binding.
            tp.DatabaseObject = (string)row[0];
            tp.Extra = new string[] { string.Empty, (string)row[1] };

            ViewTrlData viewData = new ViewTrlData();
            viewData.IsSystem = (bool)row[2];
            viewData.IsEncrypted = (bool)row[3];
            // Schema binding is true only when the column value equals the string "1", so a
            // numeric or boolean 1 reads as false.
            viewData.SchemaBinding = ((object)row[4]).Equals("1");
            ViewTrl viewTrl = new ViewTrl(tp.Trl, Connection, viewData);
            // The system flag is also copied onto the TRL so that system-object handling can see
            // it.
            viewTrl.SystemObject = viewData.IsSystem;

            return viewTrl;
        }

        public override Type FilterInfoType
        {
            get
            {
                if (Connection.Version.Major >= 9)
                {
                    return typeof(SysObject2005FilterInfo);
                }
                else 
                {
                    return typeof(SysObject2KFilterInfo);
                }
            }
        }

		/// <summary>
		/// Returns information about the TRL's help topic.
		/// </summary>
        public string HelpTopic
        {
            get
            {
                return "Views\\Define_View_Properties.htm";
            }
        }

        /// <summary>
        /// Gets the TRL's help file, suitable for looking up with Help.GetHelpText
        /// </summary>
        public string HelpFile
        {
            get
            {
                return "TS20.chm";
            }
        }

		/// <summary>
		/// Returns whether this object has a column list.
		/// </summary>
        public bool HasColumnList
        {
            get
            {
                return true;
            }
        }

		/// <summary>
		/// Returns whether this TRL can deliver a column using <see cref="ITrlListSource.FetchList()"/>.
		/// </summary>
        public bool Sources
        {
            get
            {
                return true;
            }
        }

        public string DeeperTrlLocation
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the name of the view.
        /// </summary>
        public string Caption
        {
            get
            {
                return this.Name;
            }
        }

        /// <summary>
        /// Gets the index of the image to use for the view.
        /// </summary>
        public int ImageIndex
        {
            get
            {
                return 115;
            }
        }

        /// <summary>
        /// Gets the index of the image to use when view is clicked.
        /// </summary>
        public int SelectedImageIndex
        {
            get
            {
                return ImageIndex;
            }
        }
        /// <summary>
        /// Gets the index of the image to use when view state needs to be indicated.
        /// </summary>
        public int StateImageIndex
        {
            get
            {
                // No state image
                return -1;
            }
        }

		#region Static methods
        /// <summary>
        /// Registers SQL for trl with <see cref="CommonSql.ListViews"/>.
        /// </summary>
        public static void Init()
        {
            // The versions given are minimum server versions for each query: 8.0 for 2000, 9.0 for
            // 2005, and 10.25 for SqlAzure connections.
            CommonSql.ListViews.Add(Query.Views.ViewList2K, "SqlServer", "8.0");
            CommonSql.ListViews.Add(Query.Views.ViewList2005, "SqlServer", "9.0");
            CommonSql.ListViews.Add(Query.Views.AzureViewList1_0, "SqlAzure", "10.25");
        }

        /// <summary>
        /// Gets a new ViewListTrl.
        /// </summary>
        /// <param name="conn"><see cref="IConnection"/> to get data from.</param>
        /// <param name="database">Database to get view list for.</param>
        /// <returns>A new view list Trl</returns>
        public static ViewListTrl GetViewListTrl(IConnection conn, string database)
        {
            // The parser starts from the connection's type TRL and sets the type to VIEW and the
            // schema to the database name, which the constructor then uses as @DatabaseName.
            TrlParser p = new TrlParser(conn.TypeTrl);
            p.Type = "VIEW";
            p.Schema = database;
            return new ViewListTrl(p.Trl, conn);
        }

		#endregion
    }
}
