/*
 * Lists Database Mail properties for a SQL Server connection. Init builds the shared query,
 * registered for server version 9.0, and every instance adopts it in its constructor. Query
 * results are wrapped in a SqlServerListCache. Once a query finishes, the name, value and
 * description columns get localized captions. The remaining members return fixed image, help and
 * tree-placement values.
 */
using System;
using System.Data.SqlClient;

using Quest.FastData;
using Quest.Toad.Norlera;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.LiveCache;

namespace Quest.Toad.SqlServer.Trl.DBMail
{
	/// <summary>
	/// DBMail properties trl
	/// </summary>
    public sealed class DBMailPropertiesTrl : SSFilteredSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType
    {
        #region [fields]

		//statements are not read-only, because they should be on constructor
		private static Sql listDBMailPropertiesSql;

		#endregion //fields

		#region [constructore]
		public DBMailPropertiesTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // listDBMailPropertiesSql is only assigned by Init, so Init has to run before any
            // instance is built, or Sql receives null.
            Sql = listDBMailPropertiesSql;
            QueryDone += new EventHandler(QueryDone_EventHandler);
        }
		
		#endregion //constructore

		#region [protected extended methods]

		protected override object EncapsulateData(object data)
		{
			return new SqlServerListCache(this, data);
		}
		#endregion //[protected extended methods]

		#region [protected overrided memebrs]

		protected override string FilterString
		{
			get
			{
				// On a server whose major version is 9, the filter clause starts with a bare
				// WHERE; other versions keep the base class text.
				if (Connection.Version.Major == 9)
				{
					return "WHERE";
				}

				return base.FilterString;
			}
		}

		#endregion //[protected overrided memebrs]

		#region [Private methods]

		private void QueryDone_EventHandler(object sender, EventArgs e)
		{
			FastTable ft = FastTable;
			if (ft != null)
			{
				// The three caption renames run between BeginLoadData and EndLoadData; when no
				// table was loaded, nothing is renamed.
				ft.BeginLoadData();
				FastUtil.RenameCaption(ft, ConstStrings.SqlTrlColumnName_Name, Global.GetString(typeof(DBMailPropertiesTrl), "Name"));
				FastUtil.RenameCaption(ft, "Value", Global.GetString(typeof(DBMailPropertiesTrl), "Parameter value"));
				FastUtil.RenameCaption(ft, ConstStrings.SqlTrlColumnName_Description, Global.GetString(typeof(DBMailPropertiesTrl), "Description"));
				ft.EndLoadData();
			}
		}

		#endregion //[Private methods]

		#region ITrlImages Members

		public int ImageIndex
		{
			get { return (int)ToadImageIndex.DBMailProfiles; }
		}

		public int SelectedImageIndex
		{
			// A selected node shows the same DBMailProfiles image as an unselected one.
			get { return ImageIndex; }
		}

		public int StateImageIndex
		{
			get { return -1; }
		}

		#endregion

		#region [ITrlHelpTopic members]

		public new string HelpTopic
		{
			get { return "Database_Browser\\Object_Explorer.htm"; }
		}

		public new string HelpFile
		{
			get { return "Toad.chm"; }
		}

		#endregion //[ITrlHelpTopic members]


		#region [ITrlType Members]

		/// <summary>
		/// These members hide the base implementations with new. Because the class lists ITrlType
		/// in its base list again, calls through that interface reach them, while calls through a
		/// base class reference do not.
		/// </summary>
		public new bool InSchema
		{
			get
			{
				return false;
			}
		}

		public new string ParentDescription
		{
			get
			{
				return null;
			}
		}

		public new string SubFolder
		{
			get
			{
				return null;
			}
		}

		#endregion

		public static void Init()
		{
			//init sql statements
			listDBMailPropertiesSql = new Sql(
										typeof(DBMailPropertiesTrl),
										"ListDBMailProfiles",
										"Display Database Mail Profiles",
										Toad.SqlServer.Query.DBMail.DBMailProperties2005,
										"SqlServer", "9.0");
		}
	}
}
