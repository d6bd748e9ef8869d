/*
 * Lists the permissions granted on a database or server object and shows them in a grid. The
 * constructor picks the object scope and builds three query parameters. When the query finishes,
 * the handler hides raw code columns, inserts localized description and Grant / With Grant / Deny
 * checkbox columns beside them, fills those columns for each row, and then starts a live cache
 * listener. GetPermissions later reads the processed table to return the records for one object,
 * so it relies on the PrivilegeDescr column that the handler adds.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Collections.Generic;

using Quest.FastData;

using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl
{
	/// <summary>
	/// Defines Security on Object Explorer treenode
	/// </summary>
	internal sealed class ObjectPermissionsTrl: SSShowTrl
	{
		public ObjectPermissionsTrl(string trl, IConnection conn, string helpFile, string helpTopic) : base(trl, conn, new ShowTrlCallback(CreateControl))
		{
			HelpFile = helpFile;
			HelpTopic = helpTopic;

			Name = Strings.GetLocalizedName("Securables");
			Sql = ObjectPermissionsTrl.objectPermissionsSql;
			// The D value is replaced below for server-level objects.
			String objType = "D"; //D is for objects by DB, S is for objects by server
			string dbNameParam = Parser.Schema;
			string objNameParam = Parser.DatabaseObject;

			// For logins, endpoints, server roles and the server itself, the query runs in master
			// and the object name comes from the parser's Schema part instead of its
			// DatabaseObject part.
			if (IsServerObject)
			{
				objType = "S";
				dbNameParam = "master";
				objNameParam = Parser.Schema;
			}

			this.Parameters = new Object[]{new SqlParameter("@DatabaseName", dbNameParam),
										   new SqlParameter("@ServerOrDb", objType),
										   new SqlParameter("@Name", objNameParam)};

			// Subscribes the private handler below; it is private rather than an override, so it
			// is reached only through this subscription.
			this.QueryDone += new EventHandler(this.QueryDone_EventHandler);
		}

		private bool IsServerObject
		{
			get
			{
				// Exact, case-sensitive comparisons; any other type, for example "TABLE", counts
				// as database-scoped.
				return this.Parser.Type == "LOGIN" || this.Parser.Type == "ENDPOINT" || this.Parser.Type == "SERVERROLE" || this.Parser.Type == "SERVER";
			}
		}
		private void QueryDone_EventHandler(object sender, EventArgs e)
		{
			//determine localized names for object types and hide object type acronym column
			FastTable resultTable = this.FastTable;

			if (resultTable != null && resultTable.Columns.Count > 0)
			{
				// The raw code stays in the table, hidden, because each row still needs it to
				// compute descriptions.
				resultTable.HideColumn("ObjectType");
				int objTypeColumnPos = resultTable.Columns.IndexOf("ObjectType");

				// Pre-increment inserts right after the source column: if ObjectType sits at index
				// 2, ObjectTypeDescr goes to 3.
				resultTable.Columns.Insert(++objTypeColumnPos, new FastColumn("ObjectTypeDescr", typeof(System.String)));
				resultTable.RenameCaption("ObjectTypeDescr", Global.GetString(typeof(ObjectPermissionsTrl), "Type"));
				//change columns names
				if (this.Connection.Type == "SqlServer" && this.Connection.Version.Major < 9)
				{
					resultTable.RenameCaption("SchemaName", Global.GetString(typeof(ObjectPermissionsTrl), "Owner"));
				}
				else
				{
					resultTable.RenameCaption("SchemaName", Global.GetString(typeof(ObjectPermissionsTrl), "Schema"));
				}
				resultTable.RenameCaption("ObjectName", Global.GetString(typeof(ObjectPermissionsTrl), "Name"));
				resultTable.RenameCaption("ColumnName", Global.GetString(typeof(ObjectPermissionsTrl), "Column Name"));
				resultTable.RenameCaption("Grantor", Global.GetString(typeof(ObjectPermissionsTrl), "Grantor"));

				//split up privilege
				resultTable.HideColumn("Privilege");
				// The position variable is reused for the Privilege and PermissionState columns;
				// it is re-read each time because earlier inserts shift the indexes.
				objTypeColumnPos = resultTable.Columns.IndexOf("Privilege");
				resultTable.Columns.Insert(++objTypeColumnPos, new FastColumn("PrivilegeDescr", typeof(System.String)));
				resultTable.RenameCaption("PrivilegeDescr", Global.GetString(typeof(ObjectPermissionsTrl), "Privilege"));

				//split up PermissionState
				resultTable.HideColumn("PermissionState");
				objTypeColumnPos = resultTable.Columns.IndexOf("PermissionState");
				// Each further pre-increment places the next new column after the previous one,
				// giving PermissionState, Grant, With Grant, Deny in that order.
				resultTable.Columns.Insert(++objTypeColumnPos, new FastColumn("Grant", typeof(System.Boolean)));
				resultTable.RenameCaption("Grant", Global.GetString(typeof(ObjectPermissionsTrl), "Grant"));
				resultTable.Columns.Insert(++objTypeColumnPos, new FastColumn("With Grant", typeof(System.Boolean)));
				resultTable.RenameCaption("With Grant", Global.GetString(typeof(ObjectPermissionsTrl), "With Grant"));
				resultTable.Columns.Insert(++objTypeColumnPos, new FastColumn("Deny", typeof(System.Boolean)));
				resultTable.RenameCaption("Deny", Global.GetString(typeof(ObjectPermissionsTrl), "Deny"));

				// Server-level securables have no schema or column, so those columns are hidden
				// but left in place.
				if (IsServerObject)
				{
					resultTable.HideColumn("SchemaName");
					resultTable.HideColumn("ColumnName");
				}

				string ObjType;
				foreach (FastRow row in resultTable.Rows)
				{
					ObjType = (string)row["ObjectType"];
					//  localize the ObjectType description
					row["ObjectTypeDescr"] = Utils.GetObjectTypeLocalizedName(ObjType);

					//localize privilege
					row["PrivilegeDescr"] = Utils.GetPermissionName((string)row["Privilege"], DoeUtils.ConvertStringToToadObjectType(ObjType));

					//split up privilege
					row["Grant"] = Utils.GetGrantState((string)row["PermissionState"]);
					row["With Grant"] = Utils.GetWithGrantState((string)row["PermissionState"]);
					row["Deny"] = Utils.GetDenyState((string)row["PermissionState"]);
				}

				//start live cache
				DBObjectLiveCacheWithListener cache = this.GetLiveCache() as DBObjectLiveCacheWithListener;
				if (cache != null)
				{
					List<String> paths = Common.Utils.CommonListenPaths(this.Connection);
					cache.StartListen(paths.ToArray(), this.Location);
				}
			}
		}

		/// <summary>
		/// Lets CheckControl decide whether the old control can be reused, then binds it to this
		/// trl.
		/// </summary>
		public static Control CreateControl(ShowTrl trl, Control oldControl)
		{
			BaseGridViewControl gridViewControl = BaseGridViewControl.CheckControl(trl, oldControl, null);
			gridViewControl.Trl = trl as ITrl;
			return gridViewControl;
		}

		/// <summary>
		/// Registers one query text per platform and version: SqlServer 9.0, SqlServer 8.0 and
		/// SqlAzure 10.25.
		/// </summary>
		public static void Init()
		{
			ObjectPermissionsTrl.objectPermissionsSql = new Sql(typeof(ObjectPermissionsTrl), "ObjectPermissions", "List object permissions", CommonQueries.ObjectPermissions2005, "SqlServer", "9.0");
			ObjectPermissionsTrl.objectPermissionsSql.Add(CommonQueries.ObjectPermissions2K, "SqlServer", "8.0");
			objectPermissionsSql.Add(CommonQueries.AzureObjectPermissions1_0, "SqlAzure", "10.25");
		}

		override protected object EncapsulateData(object data)
		{
			return new DBObjectLiveCacheWithListener(this, data);
		}

		/// <summary>
		/// Returns a list of permission records for the specified object.
		/// </summary>
		public List<PermissionRecord> GetPermissions(ToadObjectType objectType, string owner, string objectName)
		{
			// If nothing matches, the empty list is returned, never null.
			List<PermissionRecord> grants = new List<PermissionRecord>();

			ToadObjectType parsedObjType = 0;
			string parsedOwner = string.Empty;
			string parsedObjName = string.Empty;
			foreach (FastRow row in FastTable.Rows)
			{
				parsedObjType = DoeUtils.ConvertStringToToadObjectType((string) row["ObjectType"]);
				parsedOwner = (string) row["SchemaName"];
				parsedObjName = (string) row["ObjectName"];

				// All three values must match exactly, case-sensitively. Owner is compared with
				// SchemaName even for server objects, where that column is only hidden.
				if (parsedObjType == objectType && parsedOwner == owner && parsedObjName == objectName)
				{
					string permState = (string) row["PermissionState"];
					PermissionRecord record = new PermissionRecord();
					record.ColumnName = (string) row["ColumnName"];
					// The single-letter state sets at most one of the three flags; a code other
					// than D, G or W leaves all three false.
					record.Deny = (permState == "D");
					record.Grant = (permState == "G");
					record.WithGrant = (permState == "W");
					record.Grantor = (string) row["Grantor"];
					// Reads the localized column that the query-done handler adds, so this method
					// is meant to run after that handler.
					record.Privilege = (string) row["PrivilegeDescr"];
					record.PrivilegeAcronym = (string) row["Privilege"];
					grants.Add(record);
				}
			}
			return grants;
		}

		/// <summary>
		/// A value type holding one permission row; ColumnName comes from the result's ColumnName
		/// column.
		/// </summary>
		public struct PermissionRecord
		{
			public string Grantor;
			public bool Grant;
			public bool WithGrant;
			public bool Deny;
			public string Privilege;
			public string PrivilegeAcronym;
			public string ColumnName;
		}		

		private static Sql objectPermissionsSql;
	}
}
