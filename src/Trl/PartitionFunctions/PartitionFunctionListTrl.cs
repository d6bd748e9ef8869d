/*
 * Lists the partition functions of one database and builds a PartitionFunctionTrl for each row.
 * Init stores the single query, for SQL Server 9.0, in a static field that the constructor copies,
 * so Init must run first. The database name comes from the location as @DatabaseName. The node
 * reports itself as in a schema under Storage and offers creation and modification dates as extra
 * columns.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Trl.Databases;
using Quest.Toad.SqlServer.Filter;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Trl.PartitionFunctions
{
	public sealed class PartitionFunctionListTrl : SSFilteredSqlTrl, ITrlExtraColumnsAvailable, ITrlImages, ITrlType, ITrlHelpTopic
	{
		private static Sql partitionFunctionListSql;

		public PartitionFunctionListTrl(string trl, IConnection conn)
			: base(trl, conn)
		{
			this.Sql = partitionFunctionListSql;
			this.Parameters = new object[] {new SqlParameter("@DatabaseName", Parser.Schema) };
		}

		public override string Name 
		{ 
			get 
			{
				return Common.Strings.GetLocalizedName("Partition Functions");
			}
		}

		public override string Description 
		{ 
			get 
			{ 
				// Without a database name the base description is kept; otherwise it is Name
				// followed by the database.
				if (Parser.Schema == null)
				{
					return base.Description;
				}
				else
				{
					return Global.GetString(typeof(PartitionFunctionListTrl), "{0} {1}", Name, Parser.Schema);
				}
			}

			set
			{
				base.Description = value;
			}
		}

		protected override object EncapsulateData(object data) // required to defeat caching
		{
			return new SqlServerListCache( this, data );
		}

		protected override ITrl CreateTrl(FastRow row)
		{
			// Starts from this list node's parsed location and sets only the object part to the
			// row's Name, so the child keeps the type and database.
			string trl = new TrlParser(this)
			{
				DatabaseObject = (string)row["Name"]
			}.Trl;
			return new PartitionFunctionTrl(trl, this.Connection);
		}

		public List<TrlExtraColumn> ExtraColumnsAvailable
		{
			get 
			{
				// Each column pairs a localized caption with the create_date or modify_date column
				// name.
				return new List<TrlExtraColumn>() { new SimpleExtraColumn(Global.GetString(typeof(PartitionFunctionListTrl), "Creation Date"), "create_date"),
					new SimpleExtraColumn(Global.GetString(typeof(PartitionFunctionListTrl), "Modification Date"), "modify_date") };
			}
		}

		#region ITrlImages Members

		public int ImageIndex
		{
			get
			{
				return 671;
			}
		}

		public int SelectedImageIndex
		{
			get
			{
				return ImageIndex;
			}
		}

		public int StateImageIndex
		{
			get
			{
				return -1;
			}
		}

		public bool InSchema
		{
			get
			{
				return true;
			}
		}

		public string ParentDescription
		{
			get
			{
				// Unlike Name, this parent label is a literal and is not localized.
				return "Storage";
			}
		}

		public string SubFolder
		{
			get
			{
				return null;
			}
		}
		#endregion ITrlImages Members
		#region ITrlHelpTopic Members

		public string HelpTopic
		{
			get
			{
				return @"Database_Browser\Object_Explorer.htm";
			}
		}

		public string HelpFile
		{
			get
			{
				return "Toad.chm";
			}
		}

		#endregion

		#region Initialization

		public static void Init()
		{
			partitionFunctionListSql = new Sql(typeof(PartitionFunctionListTrl),
				"ListPartitionFunctions",
				"List SQL Server Partition Functions",
				Query.PartitionFunctions.PartitionFunctionList2005,
				"SqlServer", "9.0");
		}

		public static string GetTrlLocation(IConnection conn, string databaseName)
		{
			// The location holds the PARTITIONFUNCTION type and the database; CreateTrl fills in
			// the object part for each row.
			return new TrlParser(conn.TypeTrl)
			{
				Type = "PARTITIONFUNCTION",
				Schema = databaseName
			}.Trl;
		}

		public static PartitionFunctionListTrl GetTrl(IConnection conn, string databaseName)
		{
			string location = GetTrlLocation(conn, databaseName);
			PartitionFunctionListTrl pfTrl = new PartitionFunctionListTrl(location, conn);
			return pfTrl;
		}

		#endregion
	}
}
