/*
 * Lists the full-text catalogs of one database as a filtered trail. GetFullTextCatalogListTrl
 * builds a locator of type FULLTEXTCATALOG whose Schema part is the database, and the constructor
 * binds the shared query and an @DatabaseName parameter read back from that locator. Init must run
 * first, because the constructor copies the static query field as it stands at that moment.
 * Fetched rows are wrapped in a SqlServerListCache, and the other members return fixed image,
 * grouping and help values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Common;
using System.Xml.Serialization;
using Quest.Toad.Util;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.FullTextCatalog
{
	public sealed class FullTextCatalogListTrl : SSFilteredSqlTrl, ITrlImages, ITrlType, ITrlHelpTopic
	{
		/// <summary>
		/// Shared by every instance and null until Init runs.
		/// </summary>
		internal static Sql ListFullTextCatalogsSql;

		public FullTextCatalogListTrl(string trl, IConnection conn): base(trl, conn)
		{
			Sql = FullTextCatalogListTrl.ListFullTextCatalogsSql;
			// Parser.Schema holds the database name that GetFullTextCatalogListTrlLocation placed
			// there, so the query covers only that database.
			this.Parameters = new object[] { new System.Data.SqlClient.SqlParameter("@DatabaseName", this.Parser.Schema) };
		}

		#region Localized Properties
		/// <summary>
		/// Returns the title of the current trail (localized at runtime)
		/// </summary>
		public override string Name
		{
			get
			{
				return Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Full-Text Catalogs");
			}
		}

		/// <summary>
		/// Returns the description of the current trail (localized at runtime)
		/// </summary>
		public override string Description
		{
			get
			{
				// Without a database in the locator the base description is used. Otherwise the
				// localized name is followed by a space and the database: for database Sales this
				// gives 'Full-Text Catalogs Sales' before localization.
				if (this.Parser.Schema == null)
				{
					return base.Description;
				}
				else
				{
					return Quest.Toad.Util.Global.GetString(typeof(FullTextCatalogListTrl), "{0} {1}", this.Name, this.Parser.Schema);
				}
			}
			set
			{
				base.Description = value;
			}
		}
		#endregion

		#region Data Encapsulation

		protected override object EncapsulateData(object data)
		{
			return new Quest.Toad.SqlServer.LiveCache.SqlServerListCache(this, data);
		}
		#endregion

		#region ITrlImages Members

		/// <summary>
		/// Gets item's image
		/// </summary>
		public int ImageIndex
		{
			get
			{
				return 130;
			}
		}

		/// <summary>
		/// Gets item's selected image
		/// </summary>
		public int SelectedImageIndex
		{
			get
			{
				return this.ImageIndex;
			}
		}

		/// <summary>
		/// Gets item's state image
		/// </summary>
		public int StateImageIndex
		{
			get
			{
				return -1;
			}
		}
		#endregion

		#region ITrlType

		public bool InSchema
		{
			get { return true; }
		}

		public string ParentDescription
		{
			get { return "Storage"; }
		}

		public string SubFolder
		{
			get { return null; }
		}

		#endregion

		#region ITrlHelpTopic Members

		public string HelpTopic
		{
			get
			{
				return @"Full_Text_Catalog\Full_text_catalog.htm";
			}
		}

		public string HelpFile
		{
			get
			{
				return @"TS20.chm";
			}
		}

		#endregion

		#region Init Method

		public static void Init()
		{
			// The Sql object stores the 2K text under server type SqlServer and version string
			// 8.0, and Add attaches the 2005 text under 9.0, so one object holds both texts keyed
			// by type and version.
			FullTextCatalogListTrl.ListFullTextCatalogsSql = new Quest.Toad.Db.Sql(typeof(FullTextCatalogListTrl), "ListFullTextCatalogs", "List Full Text Catalogs", Quest.Toad.SqlServer.Query.FullTextCatalogs.FullTextCatalogList2K, "SqlServer", "8.0");
			FullTextCatalogListTrl.ListFullTextCatalogsSql.Add(Quest.Toad.SqlServer.Query.FullTextCatalogs.FullTextCatalogList2005, "SqlServer", "9.0");
		}
		#endregion

		#region Constructor hooks

		public static string GetFullTextCatalogListTrlLocation(IConnection conn, string database)
		{
			// Only Type and Schema are set, so the locator names the list for a whole database and
			// no single catalog.
			TrlParser p = new TrlParser(conn.TypeTrl);
			p.Type = "FULLTEXTCATALOG";
			p.Schema = database;
			return p.Trl;
		}

		public static FullTextCatalogListTrl GetFullTextCatalogListTrl(IConnection conn, string database)
		{
			string trl = GetFullTextCatalogListTrlLocation(conn, database);
			return new FullTextCatalogListTrl(trl, conn);
		}

		#endregion
		
	}
}
