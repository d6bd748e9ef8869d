/*
 * Lists the filegroups of one database in a grid tab and exposes them as typed records. The
 * database name comes from the location's schema part. Init registers queries for 10.0, 9.0 and
 * 8.0, and the one matching the connection is used. After each query, QueryDone_EventHandler hides
 * the ID column, localizes the captions and shows or hides the filestream flag by server version.
 * The Filegroups property reads the loaded rows back into Filegroup values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Trl;
using Quest.FastData;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Trl.Databases
{
	public sealed class DBFilegroupsTrl : ShowTrl {
        /// <summary>
        /// SQL expression to get database filegroups list
        /// </summary>
        static Sql databaseFilegroupsSql;

		public DBFilegroupsTrl( string trl, IConnection conn ) : base( trl, conn, new ShowTrlCallback( CreateControl ) ) {
            HelpFile = "TS20.chm";
            HelpTopic = @"Databases\Databases.htm";

            Name = SqlServer.Common.Strings.GetLocalizedName( "Filegroups" );
            Sql = databaseFilegroupsSql;
            Parameters = new object[] { new SqlParameter( "@DatabaseName", Parser.Schema ) };
            
            //Enable transformations for FastTables
			this.QueryDone += new EventHandler(QueryDone_EventHandler);

		}

		void QueryDone_EventHandler(object sender, EventArgs e)
		{
			FastTable ft = FastTable;
			if(ft != null && ft.Columns.Count > 0)
			{
				// Begin and End bracket the changes to the columns so they are applied as one
				// batch.
				ft.BeginLoadData();
				
				FastUtil.HideColumn(ft, "ID");
				FastUtil.RenameCaption(ft, "Name",
					                   Global.GetString(typeof(DBFilegroupsTrl), "Name"));
				
				FastUtil.RenameCaption(ft, "IsDefault",
									   Global.GetString(typeof(DBFilegroupsTrl), "Default"));

				FastUtil.RenameCaption(ft, "IsReadOnly",
									   Global.GetString(typeof(DBFilegroupsTrl), "Read Only"));

				// A major version of 10 or more shows IsFileStream with a caption; on 8 or 9 the
				// column is hidden.
				if (this.Connection.Version.Major >= 10)
				{
					//Only available in 2008
					FastUtil.RenameCaption(ft, "IsFileStream",
						Global.GetString(typeof(DBFilegroupsTrl), "Filestream"));
				}
				else
				{
					FastUtil.HideColumn(ft, "IsFileStream");
				}

				ft.EndLoadData();
			}
		}

		/// <summary>
		/// A plain value record with one field for each column that Filegroups reads.
		/// </summary>
		public struct Filegroup
		{
			public int ID;
			public string Name;
			public Boolean IsDefault;
			public Boolean IsReadOnly;
			public Boolean IsFilestream;
		}

		/// <summary>
		/// Gets all filegroups being displayed 
		/// </summary>
		public List<Filegroup> Filegroups
		{
			get
			{
				List<Filegroup> results = new List<Filegroup>();
				// One struct is reused for every row; List.Add stores a copy of it, and all fields
				// are set each time before the add.
				Filegroup fg;

				foreach (FastRow row in FastTable.Rows)
				{
					// ID becomes -1 when the helper can't read it; the three flags are read as SQL
					// booleans and still include IsFileStream when that column is hidden in the
					// grid.
					fg.ID = DoeUtils.ReadIntField(row, "ID", -1);
					fg.Name = (string)row["Name"];
                    fg.IsDefault = DoeUtils.ReadSqlBooleanField(row, "IsDefault");
                    fg.IsReadOnly = DoeUtils.ReadSqlBooleanField(row, "IsReadOnly");
                    fg.IsFilestream = DoeUtils.ReadSqlBooleanField(row, "IsFileStream");

					results.Add(fg);
				}

				return results;
			}
		}

        /// <summary>
        /// Factory. Provides showing routine (TAB)
        /// </summary>
        /// <param name="trl">TRL instance</param>
        /// <param name="oldControl">If TRL base has cached control of same control, reuse it</param>
        /// <returns>Filled in control</returns>
        public static Control CreateControl( ShowTrl trl, Control oldControl ) {
            BaseGridViewControl ctrl = BaseGridViewControl.CheckControl( trl, oldControl, null );
            ctrl.Trl = trl;
            return ctrl;
        }

        public static void Init() {
            // Variants are registered from 10.0 down to 8.0, each tied to its server version.
            databaseFilegroupsSql = new Sql( typeof( DatabaseFilegroupsTrl ), "DatabaseFilegroups", "List Database Filegroups", Query.Databases.DatabaseFilegroups2008, "SqlServer", "10.0" );
            databaseFilegroupsSql.Add( Query.Databases.DatabaseFilegroups2005, "SqlServer", "9.0" );
            databaseFilegroupsSql.Add( Query.Databases.DatabaseFilegroups2K, "SqlServer", "8.0" );
        }
    }
}
