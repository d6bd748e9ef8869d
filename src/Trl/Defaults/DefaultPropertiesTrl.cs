/*
 * Loads and shows the properties of one SQL Server default object through a version-specific
 * query. Init must run before any instance is constructed, because the constructor assigns the
 * static query registered there. When the query finishes, columns get localized captions, and the
 * default's definition is split in two: Text keeps only the body extracted by QP5Parser, and a new
 * TextFull column keeps the original text. The typed accessors load the properties on first use
 * and read them from that row.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

using Quest.Toad.Db;
using Quest.Toad.Util;
using Quest.Toad.Trl;

using Quest.FastData;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.QP5Parser;

namespace Quest.Toad.SqlServer.Trl.Defaults
{
	/// <summary>
	/// Displays the properties of a default.
	/// </summary>
	public sealed class DefaultPropertiesTrl : Quest.Toad.SqlServer.Trl.BaseObjPropertiesTrl
	{
		private static Sql defaultPropertiesSql;

		public DefaultPropertiesTrl(string trl, IConnection conn) : base(trl, conn)
		{
			HelpFile = "TS20.chm";
			HelpTopic = @"Defaults\Defaults.htm";

			Name = Strings.GetLocalizedName("Properties");
			Sql = defaultPropertiesSql;
			// Database, default name and owner come from the schema, object and Extra[1] parts of
			// this node's TRL.
			Parameters = new object[] {
				new SqlParameter("@DatabaseName", Parser.Schema),
				new SqlParameter("@Name", Parser.DatabaseObject),
				new SqlParameter("@Owner", Parser.Extra[1])};
		}

		protected override void QueryDone_EventHandler(object sender, EventArgs e)
		{
			FastTable tbl = FastTable;
			// Nothing is changed, and the base handler is not called, when the result has no
			// columns or no rows.
			if (tbl!=null && tbl.Columns.Count>0 && tbl.Rows.Count>0) 
			{
				tbl.BeginLoadData();
				tbl.RenameCaption("DefaultID", Global.GetString(this.GetType(), "ID"));
				tbl.RenameCaption("Name", Global.GetString(this.GetType(), "Name"));
				// On major version 9 and later the column is captioned Schema, and on earlier
				// versions Owner. Only servers at version 9 or later get a DateModified caption.
				if(Connection.Version.Major >= 9)
					tbl.RenameCaption("Schema", Global.GetString(this.GetType(), "Schema"));
				else
					tbl.RenameCaption("Schema", Global.GetString(this.GetType(), "Owner"));
				tbl.RenameCaption("DateCreated", Global.GetString(this.GetType(), "Creation date"));
				if(Connection.Version.Major >= 9)
					tbl.RenameCaption("DateModified", Global.GetString(this.GetType(), "Modification date"));
				tbl.RenameCaption("Text", Global.GetString(this.GetType(), "Text"));
				tbl.Columns.Insert(tbl.Columns.Count, new FastColumn("TextFull", typeof(string)));

				// exract body
				string original = (string)tbl.Rows[0]["Text"];
                tbl.Rows[0]["TextFull"] = original;
				string body = QP5Parser.GetDefaultBody(original);
				tbl.Rows[0]["Text"] = body;

				tbl.EndLoadData();
				
				
				base.QueryDone_EventHandler (sender, e);
			}
		}		

        public int ID 
		{
			get 
			{
				if(properties==null)
					getProperties();
				return (int)properties[@"DefaultID"];
			}
		}

		public string DefaultName
		{
			get 
			{
				if(properties==null)
					getProperties();
                return (string)properties[@"Name"];
			}
		}

		public string Schema 
		{
			get 
			{
				if(properties==null)
					getProperties();
                return (string)properties[@"Schema"];
			}
		}

		
		public DateTime DateCreated 
		{
			get 
			{
				if(properties==null)
					getProperties();
				return (DateTime)properties[@"DateCreated"];
			}
		}		

		/// <summary>
		/// Servers below major version 9 have no modification date, so DateTime.MinValue is
		/// returned without loading properties.
		/// </summary>
		public DateTime DateModified 
		{
			get 
			{
				if(Connection.Version.Major >= 9)
				{
					if(properties==null)
						getProperties();
					return (DateTime)properties[@"DateModified"];
				}
				else
					return DateTime.MinValue;
			}
		}		

		public string Text 
		{
			get 
			{
				if(properties==null)
					getProperties();
                return (string)properties[@"Text"];
			}
		}

		/// <summary>
		/// Returns the full original definition stored in TextFull, while Text returns only the
		/// extracted body.
		/// </summary>
		public string Body
		{
			get 
			{
				if(properties==null)
					getProperties();
				return (string)properties[@"TextFull"];
			}
		}

		public static void Init() 
		{
			// The 8.0 query is registered for "SqlServer" and the 9.0 query is added for later
			// servers.
			defaultPropertiesSql = new Sql(
				System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType,
				"DefaultProperties", 
				"Display Default Properties", 
				Quest.Toad.SqlServer.Query.Defaults.DefaultProperties2K, "SqlServer", "8.0");
			defaultPropertiesSql.Add(Quest.Toad.SqlServer.Query.Defaults.DefaultProperties2005, "SqlServer", "9.0");
		}
	}
}
