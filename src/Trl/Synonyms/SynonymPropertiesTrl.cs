/*
 * Loads one synonym's properties with a query that takes the database (Schema), the synonym name
 * (object part) and the owner from the parsed path. When the query finishes with rows, the column
 * captions are localized and the base handler runs, all inside one BeginLoadData/EndLoadData
 * bracket. The typed properties read named fields from the inherited properties row, loading it
 * through getProperties while it is still null, and cast them directly to int, string or DateTime.
 * Init must run before construction, since the constructor copies the static query.
 */
using System;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Synonyms
{
	public sealed class SynonymPropertiesTrl : BaseObjPropertiesTrl
	{
		private static Sql synonymPropertiesSql;
		public SynonymPropertiesTrl(string trl, IConnection conn) : base(trl, conn)
		{
			HelpFile = "TS20.chm";
			HelpTopic = @"Synonyms\Define_Synonym_Properties.htm";
			Name = Toad.SqlServer.Common.Strings.GetLocalizedName("Properties");
			
			Sql = synonymPropertiesSql;
			Parameters = new object[]
				{
					new SqlParameter("@DatabaseName", Parser.Schema),
					new SqlParameter("@Name", Parser.DatabaseObject),
					new SqlParameter("@Owner", Parser.Extra[1])
				};
		}

		protected override void QueryDone_EventHandler(object sender, EventArgs e)
		{
			FastTable properties = base.FastTable;
			// With no columns or no rows, neither the captions nor the base handler run.
			if (properties != null && properties.Columns.Count > 0 && 
				((BaseRowCollection)properties.Rows).Count > 0)
			{
				properties.BeginLoadData();
				FastUtil.RenameCaption(properties, "SynonymID", Global.GetString(typeof(SynonymPropertiesTrl), "ID"));
				FastUtil.RenameCaption(properties, "Name", Global.GetString(typeof(SynonymPropertiesTrl), "Name"));
				FastUtil.RenameCaption(properties, "SynonymSchema", Global.GetString(typeof(SynonymPropertiesTrl), "Synonym schema"));
				FastUtil.RenameCaption(properties, "DateCreated", Global.GetString(typeof(SynonymPropertiesTrl), "Creation date"));
				FastUtil.RenameCaption(properties, "DateModified", Global.GetString(typeof(SynonymPropertiesTrl), "Modification date"));
				FastUtil.RenameCaption(properties, "Server", Global.GetString(typeof(SynonymPropertiesTrl), "Server"));
				FastUtil.RenameCaption(properties, "Database", Global.GetString(typeof(SynonymPropertiesTrl), "Database"));
				FastUtil.RenameCaption(properties, "Schema", Global.GetString(typeof(SynonymPropertiesTrl), "Schema"));
				FastUtil.RenameCaption(properties, "Object", Global.GetString(typeof(SynonymPropertiesTrl), "Object"));

				// Runs after the renames and before EndLoadData closes the load bracket.
				base.QueryDone_EventHandler(sender, e);

				properties.EndLoadData();
			}
		}

		public int ID
		{
			get
			{
				// The first getter to find the inherited row null loads it; later reads reuse it.
				if (properties == null) getProperties();
				// Direct casts throw if the field holds DBNull or a value of another type.
				return (int) properties["SynonymID"];
			}
		}
		public string SynonymName
		{
			get
			{
				if (properties == null) getProperties();
				return (string) properties["Name"];
			}
		}
		public string SynonymSchema
		{
			get
			{
				if (properties == null) getProperties();
				return (string) properties["SynonymSchema"];
			}
		}
		public DateTime DateCreated
		{
			get
			{
				if (properties == null) getProperties();
				return (DateTime) properties["DateCreated"];
			}
		}
		public DateTime DateModified
		{
			get
			{
				if (properties == null) getProperties();
				return (DateTime) properties["DateModified"];
			}
		}
		public string Server
		{
			get
			{
				if (properties == null) getProperties();
				return (string) properties["Server"];
			}
		}
		public string ObjectDatabase
		{
			get
			{
				if (properties == null) getProperties();
				return (string) properties["Database"];
			}
		}
		public string ObjectSchema
		{
			get
			{
				if (properties == null) getProperties();
				return (string) properties["Schema"];
			}
		}
		public string Object
		{
			get
			{
				if (properties == null) getProperties();
				return (string) properties["Object"];
			}
		}

		public static void Init()
		{
			// The 9.0 query serves SqlServer; Azure gets its own variant keyed to SqlAzure 10.25.
			synonymPropertiesSql = new Sql(typeof(SynonymPropertiesTrl), "SynonymProperties", "Display Synonym Properties",  Query.Synonyms.SynonymProperties2005, "SqlServer", "9.0");
			synonymPropertiesSql.Add(Query.Synonyms.AzureSynonymProperties1_0, "SqlAzure", "10.25");
		}
	}
}
