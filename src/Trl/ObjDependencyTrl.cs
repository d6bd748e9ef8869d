/*
 * Lists what a database object uses, or what uses it, and turns those rows into trls for the
 * related objects. The constructor chooses the direction from the location suffix and passes the
 * database, name, owner, object type and direction as query parameters. After a query, the
 * ObjectType code is hidden and the Type column is filled with a readable name; CreateControl
 * shows the table in a grid. GetDependences maps each row to the trl of the matching object kind.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Trl.Assemblies;
using Quest.Toad.SqlServer.Trl.PartitionFunctions;
using Quest.Toad.SqlServer.Trl.PartitionSchemes;
using Quest.Toad.SqlServer.Trl.StoredProcs;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Triggers;
using Quest.Toad.SqlServer.Trl.Udfs;
using Quest.Toad.SqlServer.Trl.Uddts;
using Quest.Toad.SqlServer.Trl.Views;
using Quest.Toad.SqlServer.Trl.XMLSchemaCollections;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl
{
	public sealed class ObjDependencyTrl : SSShowTrl
	{
		/*Statements are not read-only, because they should be on constructor*/
        private static Sql objDependencySql;

		#region "Constructor"
		public ObjDependencyTrl(string trl, IConnection conn, ObjDependency obj, string helpFile, string helpTopic) 
			: base(trl, conn, new ShowTrlCallback(CreateControl))
		{
			HelpFile = helpFile;
			HelpTopic = helpTopic;

			Sql = objDependencySql;
			int UsedByFlag = 0;

			// A location ending in DEPUSEDBY sets the flag to 1 to list what uses the object; any
			// other location lists what the object uses, with the flag at 0.
			if (trl.EndsWith("DEPUSEDBY"))
			{
				Name = Strings.GetLocalizedName("Used By");
				UsedByFlag = 1;
			}
			else
			{
				Name = Strings.GetLocalizedName("Uses");
			}

			string owner = string.Empty;
			// The owner is taken from Extra[1] only when that slot exists and is non-empty;
			// otherwise an empty string is sent.
			if (Parser.Extra != null && Parser.Extra.Length > 1 && Parser.Extra[1] != string.Empty)
				owner = Parser.Extra[1];

			Parameters = new object[]
				{
					new SqlParameter("@DatabaseName", Parser.Schema),
					new SqlParameter("@Name", Parser.DatabaseObject),
					new System.Data.SqlClient.SqlParameter("@Owner", owner),
					new SqlParameter("@ObjectType", obj),
					new SqlParameter("@DependencyType", UsedByFlag)
				};
			
			QueryDone += new EventHandler(QueryDone_EventHandler);
		}
		#endregion

		private void QueryDone_EventHandler(object sender, EventArgs e)
		{
			FastTable ft = FastTable;
			// Nothing is changed when no table or no columns were loaded.
			if (ft != null && ft.Columns.Count > 0)
			{
				FastUtil.HideColumn(ft, "ObjectType");
				FastUtil.RenameCaption(ft, "Type", Global.GetString(typeof(ObjDependencyTrl), "Type"));
				FastUtil.RenameCaption(ft, "Name", Global.GetString(typeof(ObjDependencyTrl), "Name"));
				FastUtil.RenameCaption(ft, "Owner", Global.GetString(typeof(ObjDependencyTrl), "Owner"));

				if (ft.Rows.Count > 0)
				{
					foreach (FastRow row in ft.Rows)
					{
						// ObjectType arrives as a boxed short and is cast to ObjDependency to look
						// up the display name; a value of any other type in that column makes the
						// unboxing throw.
						row["Type"] = Utils.GetObjDependencyName((ObjDependency)((short)row["ObjectType"]));
					}
				}
			}
		}

		public static System.Windows.Forms.Control CreateControl(ShowTrl trl, System.Windows.Forms.Control oldControl)
		{
			// CheckControl returns the grid to use given the previous control, and the trl is
			// assigned to it before it is returned.
			BaseGridViewControl control = BaseGridViewControl.CheckControl(trl, oldControl, null);
			control.Trl = trl;
			return control;
		}

        public static void Init()
        {
            // Server version 9.0 uses the ObjDependency2005 query, and 8.0 uses the
            // ObjDependency2K query, added as a second variant of the same Sql.
            objDependencySql = new Sql(typeof(ObjDependencyTrl), "ObjDependency", "List Object Dependencies", Toad.SqlServer.Query.CommonQueries.ObjDependency2005, "SqlServer", "9.0");
            objDependencySql.Add(Toad.SqlServer.Query.CommonQueries.ObjDependency2K, "SqlServer", "8.0");
        }

		/// <summary>
		/// In this method we iterate through the table and create a wrapper for each relation object (relation 
		/// for dependency is udf,view,sp,table,partitiontable,uddt). We don't want to save them so instead we 
		/// use a TrlCollection. So finally we create a list of wrappers which is never stored BUT is used in 
		/// connection with wrap classes created for dependency and relation so that we know to which index 
		/// to move in wrap class.
		/// </summary>
		/// <returns></returns>
		public TrlCollection GetDependences()
		{
			TrlCollection ret = new TrlCollection();
			ITrl trl;
			string name, owner;
			ObjDependency objDependency;
			foreach (FastRow row in FastTable.Rows)
			{
				// trl is reset for each row, so a type with no case below adds nothing to the
				// collection.
				trl = null;
				name = (string)row["Name"];
				owner = (string)row["Owner"];
				objDependency = (ObjDependency)((short)row["ObjectType"]);
				switch (objDependency)
				{
					case ObjDependency.Table:
						// Every lookup uses this trl's database from Parser.Schema. Table, view,
						// procedure, function, type, trigger and XML schema collection lookups
						// also take the owner, while assembly and partition lookups use the name
						// alone.
						trl = TableTrl.GetTableTrl(Connection, Parser.Schema, owner, name);
						break;
					case ObjDependency.View:
						trl = ViewTrl.GetViewTrl(Connection, Parser.Schema, owner, name);
						break;
					case ObjDependency.StoredProc:
						trl = StoredProcTrl.GetTrl(Connection, Parser.Schema, owner, name);
						break;
					case ObjDependency.UDF:
						trl = UdfTrl.GetTrl(Connection, Parser.Schema, owner, name);
						break;
					case ObjDependency.UDDT:
					// UDDT and UDT rows both map to a UddtTrl.
					case ObjDependency.UDT:
						trl = UddtTrl.GetUddtTrl(Connection, Parser.Schema, owner, name);
						break;
					case ObjDependency.Trigger:
						trl = DMLTriggerListTrl.GetDMLTriggerChildTrl(Connection, Parser.Schema, owner, name);
						break;
					case ObjDependency.XMLSchemaCollection:
						trl = XMLSchemaCollectionTrl.GetTrl(Connection, Parser.Schema, owner, name);
						break;
					case ObjDependency.Assembly:
						trl = AssemblyTrl.GetTrl(Connection, Parser.Schema, name);
						break;
					case ObjDependency.PartitionScheme:						
                        trl = PartitionSchemeTrl.GetTrl(Connection, Parser.Schema, name);
						break;
					case ObjDependency.PartitionFunction:
						trl = PartitionFunctionTrl.GetTrl(Connection, Parser.Schema, name);
						break;
				}
				if (trl != null)
					ret.Add(trl);
			}
			return ret;
		}

    }
}
