/*
 * Lists the user-defined functions of one database. It runs the shared ListFunctions query, whose
 * version-specific text is registered by Init, with the database name from the trl's schema as its
 * only parameter. CreateAdapter substitutes a system-object filter when the list is unfiltered and
 * system objects are hidden. CreateTrl turns each result row into a UdfTrl carrying the function
 * type and flags. The remaining members report the name, images, help topic, extra columns and
 * list-source details to the host.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Filter;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.LiveCache;
using Color=System.Drawing.Color;

namespace Quest.Toad.SqlServer.Trl.Udfs
{
	/// <summary>
	/// This class provides the source trl for viewing a list of UDFs
	/// </summary>
	public sealed class UdfListTrl : LhsListInSchemaSqlTrl, ITrlType, ITrlHelpTopic, ITrlImages, ITrlListSource
	{
        public UdfListTrl(string trl, IConnection conn)
            : base(trl, conn)
		{
            Sql = CommonSql.ListFunctions;
			// Parser.Schema holds the database name; no other parameter is passed, so the query
			// covers the whole database.
			Parameters = new object[]{new SqlParameter("@DatabaseName", Parser.Schema)};
		}

		public override string Name { get { return Common.Strings.GetLocalizedName("UDFs"); } }

		public override string Description
		{
			get 
			{
				// Without a schema the base description is used. Otherwise the localized pattern
				// gets Name and the database, giving "UDFs Sales" for database Sales under the
				// key's own pattern.
				if(Parser.Schema == null)
					return base.Description;
				return Global.GetString(typeof(UdfListTrl), "{0} {1}", Name, Parser.Schema);
			}
			set 
			{
				base.Description = value;
			}
		}

        /// <summary>
        /// Fetched data is wrapped in a UdfListCache tied to this trl.
        /// </summary>
        protected override object EncapsulateData( object data )
        {
            return new UdfListCache(this, data);
        }

        /// <summary>
        /// Method override to handle filtering with system objects
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="filterInfo"></param>
        /// <param name="countOnly"></param>
        /// <returns></returns>
        protected override ToadDataAdapter CreateAdapter(IDbConnection connection, FilterInfo filterInfo, bool countOnly)
        {
            // Only a missing or unfiltered filter is replaced. A user filter passes through
            // unchanged, and with ShowSystemObjects on, an unfiltered request stays unfiltered.
            if (filterInfo == null || filterInfo.Unfiltered)
            {
                if (!SqlServerSettings.Instance.ShowSystemObjects)
                {
                    // Major version 9 and above gets the 2005-style system object filter, and
                    // older servers the 2000-style one. Both are wrapped in FixedFilterInfo with
                    // ShowSystemObjects off and the criteria type set to FilterNotFiltered.
                    if (this.Connection.Version.Major >= 9)
                        filterInfo = new FixedFilterInfo(new SysObject2005FilterInfo()
                        {
                            ShowSystemObjects = false,
                            CriteriaType = FilterCriteriaType.FilterNotFiltered,
                        });
                    else
                        filterInfo = new FixedFilterInfo(new SysObject2KFilterInfo()
                        {
                            ShowSystemObjects = false,
                            CriteriaType = FilterCriteriaType.FilterNotFiltered,
                        });
                }
            }
            return base.CreateAdapter(connection, filterInfo, countOnly);
        }

        /// <summary>
        /// Reads result columns by position: 0 is the object name, 1 the second Extra entry, 2 the
        /// type acronym, 3 and 4 the system and encrypted flags, and 5 schema binding. The casts
        /// throw if those columns hold other types or DBNull.
        /// </summary>
        protected override ITrl CreateTrl(FastRow row)
        {
            TrlParser parser = new TrlParser(this);
            parser.DatabaseObject = (string)row[0];
            parser.Extra = new string[] { string.Empty, (string)row[1] };
            UdfTrlData data = new UdfTrlData();
            data.FunctionType = SqlObjectTypeAcronymToFunctionType((string)row[2]);
            data.IsCLRType = Utils.CheckIfCLRType((string)row[2]);
            data.IsSystemObject = (bool)row[3];
            data.IsEncrypted = (bool)row[4];
            // True only when column 5 equals the string "1"; a numeric 1 or any other value gives
            // false.
            data.SchemaBinding = (row[5].Equals("1"))  ? true : false;
            return new UdfTrl(parser.Trl, Connection, data);
        }


		/// <summary>
		/// FN and FS map to Scalar, TF and FT to Table, IF to Inline and AF to Aggregate. Any other
		/// acronym, null included, falls through to Unknown.
		/// </summary>
		public static UdfType SqlObjectTypeAcronymToFunctionType( string sqlObjectTypeName )
		{
			switch( sqlObjectTypeName )
			{
				case "FN":
				case "FS":
					return UdfType.Scalar;
				case "TF":
				case "FT":
					return UdfType.Table;
				case "IF":
					return UdfType.Inline;
				case "AF":
					return UdfType.Aggregate;
			}
			return UdfType.Unknown;
		}

        /// <summary>
        /// Starts from the base list and appends columns by version. On 9 and above it adds create
        /// and modify dates, plus the description extended property except on Azure. Below 9 it
        /// adds only crdate.
        /// </summary>
        public override List<TrlExtraColumn> ExtraColumnsAvailable
        {
            get
            {
                List<TrlExtraColumn> oldExtras = base.ExtraColumnsAvailable;
                if (this.Connection.Version.Major >= 9)
                {
                    oldExtras.Add(new SimpleExtraColumn(Global.GetString(typeof(UdfListTrl), "Creation Date"), "create_date", false));
                    oldExtras.Add(new SimpleExtraColumn(Global.GetString(typeof(UdfListTrl), "Modification Date"), "modify_date", false));
                    if (!Common.Utils.IsAzure(this.Connection))
                    {
                        oldExtras.Add(new SimpleExtraColumn(Global.GetString(typeof(UdfListTrl), "MS_Description"), "ISNULL(eprop.[value], '')", false));
                    }
                }
                else
                {
                    oldExtras.Add(new SimpleExtraColumn(Global.GetString(typeof(UdfListTrl), "Creation Date"), "crdate", false));
                }
                return oldExtras;
            }
        }

		#region ITrlType member

		/// <summary>
		/// Uses the same version split as CreateAdapter, so a user's filter type matches the one
		/// built there for hidden system objects.
		/// </summary>
		public override Type FilterInfoType
		{
			get
			{
                if (this.Connection.Version.Major >= 9)
                    return typeof(SysObject2005FilterInfo);
                else
				    return typeof(SysObject2KFilterInfo);
			}
		}

		#endregion

        #region ITrlImages members

        /// <summary>
        /// Returned as a fixed index; SelectedImageIndex reuses it, and StateImageIndex returns -1.
        /// </summary>
        public int ImageIndex
        {
            get { return 87; }
        }

        public int SelectedImageIndex
        {
            get { return ImageIndex; }
        }

        public int StateImageIndex
        {
            get { return -1; }
        }

        #endregion

        #region ITrlType members

        public bool Filtering
        {
            get { return true; }
        }

        #endregion

        #region ITrlInSchemaIndicator members

        public bool InSchema
        {
            get { return true; }
        }

        #endregion

        #region ITrlListSource members

        public string ParentDescription
        {
            get { return "Programmability"; }
        }

        public string SubFolder
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region ITrlHelpTopic Members

        public string HelpTopic
        {
            get { return @"UDFs\UDFs.htm"; }
        }

        public string HelpFile
        {
            get { return "TS20.chm"; }
        }

        #endregion

        #region ITrlListSource members

        public bool Sources
        {
            get { return true; }
        }

        public string Caption
        {
            get { return Name; }
        }

        public string DeeperTrlLocation
        {
            get { return null; }
        }

        #endregion

        #region Init

        /// <summary>
        /// Registers query text on the shared ListFunctions object per server type and minimum
        /// version: SQL Server 8.0 and 9.0 variants plus an Azure variant at 10.25. The constructor
        /// assigns this object, so these variants exist only once Init has run.
        /// </summary>
        public static void Init()
		{
            CommonSql.ListFunctions.Add(Query.Udfs.UdfList2k, "SqlServer", "8.0");
            CommonSql.ListFunctions.Add(Query.Udfs.UdfList2005, "SqlServer", "9.0");
            CommonSql.ListFunctions.Add(Query.Udfs.AzureUdfList1_0, "SqlAzure", "10.25");
		}
		#endregion

        #region Trl Helper Methods
        /// <summary>
        /// Returns a UdfListTrl from the given connection and database
        /// </summary>
        /// <param name="iconnection">The connection</param>
        /// <param name="database">THe database name</param>
        /// <returns>The trl</returns>
        public static UdfListTrl GetUdfListTrl(IConnection iconnection, string database)
        {
            return new UdfListTrl(GetUdfListTrlLocation(iconnection, database), iconnection);
        }

        /// <summary>
        /// Returns the trl location for a UdfListTrl from the given connection and database
        /// </summary>
        /// <param name="conn">The connection</param>
        /// <param name="database">THe database name</param>
        /// <returns>The trl location</returns>
        public static string GetUdfListTrlLocation(IConnection conn, string database)
        {
            // The location has type UDF and the database as schema, with nothing else set.
            // GetUdfListTrl wraps it in a new UdfListTrl on the same connection.
            TrlParser parser = new TrlParser(conn.TypeTrl);
            parser.Type = "UDF";
            parser.Schema = database;
            return parser.Trl;
        }
        #endregion
	}
}
