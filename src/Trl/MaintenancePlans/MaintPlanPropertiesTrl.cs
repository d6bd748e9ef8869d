namespace Quest.Toad.SqlServer.Trl.MaintenancePlans
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Text;
	using System.Windows.Forms;

	using Quest.Toad.Db;
	using Quest.Toad.Trl;
	using Quest.FastData;
	using Quest.Toad.SqlServer.Query;
	using FGrid=Quest.Toad.Norlera;
	using Quest.Toad.SqlServer;
	using Quest.Toad.Util;


	/// <summary>
	/// Trl for showing the properties of a single maintenance plan.
	/// </summary>
	internal sealed class MaintPlanPropertiesTrl : BaseObjPropertiesTrl
	{

		#region Private Variables
		/// <summary>SQL for listing description</summary>
		private static Sql maintPlanPropertiesSql;
		#endregion

		#region Public Methods

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="trl">string</param>
		/// <param name="conn">TOAD Connection</param>
		public MaintPlanPropertiesTrl(string trl, IConnection conn) : base(trl, conn)
		{
			this.HelpFile = "Toad.chm";
			this.HelpTopic = "Database_Browser\\Object_Explorer.htm";
			this.Name = Common.Strings.GetLocalizedName("Properties");
			this.Sql = maintPlanPropertiesSql;
			// The plan ID is carried in the parser's Schema slot, as set by the plan list.
			this.Parameters = new object[] { new System.Data.SqlClient.SqlParameter("@PlanID", this.Parser.Schema) };
		}

		#endregion

		#region Private Methods

		// handles the query
		protected override void QueryDone_EventHandler(object sender, System.EventArgs e)
		{
			var fastTable = this.FastTable;			
			if ( fastTable != null && fastTable.Columns.Count > 0 )
			{
				fastTable.BeginLoadData();

				// rename captions
				FastUtil.RenameCaption(fastTable, "PlanID", Global.GetString( typeof( MaintPlanPropertiesTrl ), "ID" ));
				FastUtil.RenameCaption(fastTable, "Name", Global.GetString( typeof( MaintPlanPropertiesTrl ), "Name" ));
				FastUtil.RenameCaption(fastTable, "Owner", Global.GetString( typeof( MaintPlanPropertiesTrl ), "Owner" ));
				FastUtil.RenameCaption(fastTable, "DateCreated", Global.GetString( typeof( MaintPlanPropertiesTrl ), "Creation date" ));

				// Versions before 9 return the older column set, so only those captions exist;
				// renaming the wrong set would miss the columns.
				if (this.Connection.Version.Major < 9)
				{
					FastUtil.RenameCaption(fastTable, "MaxHistRows", Global.GetString(typeof(MaintPlanPropertiesTrl), "Max history rows"));
					FastUtil.RenameCaption(fastTable, "RemHistServer", Global.GetString( typeof( MaintPlanPropertiesTrl ), "Remote history server" ));
					FastUtil.RenameCaption(fastTable, "MaxRemHistRows", Global.GetString( typeof( MaintPlanPropertiesTrl ), "Max remote history rows" ));
					FastUtil.RenameCaption(fastTable, "UserDefined1", Global.GetString( typeof( MaintPlanPropertiesTrl ), "User defined (int)" ));
					FastUtil.RenameCaption(fastTable, "UserDefined2", Global.GetString( typeof( MaintPlanPropertiesTrl ), "User defined (nvarchar(100))" ));
					FastUtil.RenameCaption(fastTable, "UserDefined3", Global.GetString( typeof( MaintPlanPropertiesTrl ), "User defined (datetime)" ));
					FastUtil.RenameCaption(fastTable, "UserDefined4", Global.GetString( typeof( MaintPlanPropertiesTrl ), "User defined (uniqueidentifier)" ));
					FastUtil.RenameCaption(fastTable, "LogShipStat", Global.GetString( typeof( MaintPlanPropertiesTrl ), "Log shipping status" ));
				}
				else
				{
					FastUtil.RenameCaption(fastTable, "Description", Global.GetString(typeof(MaintPlanPropertiesTrl), "Description"));
					FastUtil.RenameCaption(fastTable, "VersionMajor", Global.GetString(typeof(MaintPlanPropertiesTrl), "Version major"));
					FastUtil.RenameCaption(fastTable, "VersionMinor", Global.GetString(typeof(MaintPlanPropertiesTrl), "Version minor"));
					FastUtil.RenameCaption(fastTable, "VersionBuild", Global.GetString(typeof(MaintPlanPropertiesTrl), "Version build"));
					FastUtil.RenameCaption(fastTable, "VersionComments", Global.GetString(typeof(MaintPlanPropertiesTrl), "Version comments"));
				}

				// The remap below runs after EndLoadData, so it edits an already loaded row.
				fastTable.EndLoadData();

				// remap "1" ==> True / False
				if (fastTable.Rows.Count > 0)
				{
					FastRow row = fastTable.Rows[0];
					if (this.Connection.Version.Major < 9)
					{
						// Only the first row is remapped; the properties query is expected to
						// return a single plan. The stored value becomes the localized True/False
						// text, which LogShipStat later compares against.
						if (((string)row["LogShipStat"]).Equals("1"))
							row ["LogShipStat"] = localizedTrue;
						else
							row ["LogShipStat"] = localizedFalse;
					}
				}

				// call base class stuff not covered above
				base.QueryDone_EventHandler(sender, e);
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// The ID of the maintenance plan.
		/// </summary>
		public Guid ID
		{
			get
			{
				// Properties load lazily on first access and are reused afterwards.
				if (properties == null)
				{
					getProperties();
				}
				// The column comes back as SqlGuid, so it is unwrapped to a plain Guid.
				return ((System.Data.SqlTypes.SqlGuid)properties["PlanID"]).Value;
			}
		}

		/// <summary>
		/// The name of the maintenance plan.
		/// </summary>
		public string PlanName
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}
				return (string)properties["Name"];
			}
		}

		/// <summary>
		/// The name of the maintenance plan owner.
		/// </summary>
		public string Owner
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}
				return (string)properties["Owner"];
			}
		}

		/// <summary>
		/// The date when the maintenance plan was created.
		/// </summary>
		public DateTime DateCreated
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}
				return (DateTime)properties["DateCreated"];
			}
		}

		/// <summary>
		/// Gets the plan description.
		/// </summary>
		/// <returns>The description of a SQL Server 2005 or later MP, otherwise an empty string.</returns>
		public string PlanDescription
		{
			get
			{
				string result = string.Empty;

				// These values exist only from version 9 on; older servers get the sentinel
				// default instead of a lookup.
				if (this.Connection.Version.Major >= 9)
				{
					if (properties == null)
					{
						getProperties();
					}
					result = (string)properties["Description"];
				}

				return result;
			}
		}

		/// <summary>
		/// Gets the major version number.
		/// </summary>
		/// <returns>A MAJOR version of a MP.</returns>
		public int VersionMajor
		{
			get
			{
				// -1 marks a server older than version 9, where the plan carries no version
				// number.
				int result = -1;

				if (this.Connection.Version.Major >= 9)
				{
					if (properties == null)
					{
						getProperties();
					}
					result = (int)properties["VersionMajor"];
				}

				return result;
			}
		}

		/// <summary>
		/// Gets the minor version number.
		/// </summary>
		/// <returns>A MINOR version of a MP.</returns>
		public int VersionMinor
		{
			get
			{
				int result = -1;

				if (this.Connection.Version.Major >= 9)
				{
					if (properties == null)
					{
						getProperties();
					}
					result = (int)properties["VersionMinor"];
				}

				return result;
			}
		}

		/// <summary>
		/// Gets the build version number.
		/// </summary>
		/// <returns>A BUILD version of a MP.</returns>
		public int VersionBuild
		{
			get
			{
				int result = -1;

				if (this.Connection.Version.Major >= 9)
				{
					if (properties == null)
					{
						getProperties();
					}
					result = (int)properties["VersionBuild"];
				}

				return result;
			}
		}

		/// <summary>
		/// Gets the comments about a version.
		/// </summary>
		/// <returns>A COMMENT about a version of a MP.</returns>
		public string VersionComments
		{
			get
			{
				string result = string.Empty;

				if (this.Connection.Version.Major >= 9)
				{
					if (properties == null)
					{
						getProperties();
					}
					result = (string)properties["VersionComments"];
				}

				return result;
			}
		}

		/// <summary>
		/// Gets the maximum number of history rows in msdb.
		/// </summary>
		/// <returns>Only a few MPs have history rows in msbd, if this is not the case -1
		/// will be returned.</returns>
		public int MaxHistRows
		{
			get		// This is probably not needed due - MP v.1 does not exist in a "real"
					// 2005 environment, although this property will be left in.
			{
				int result = -1;

				// Only older servers have this column; from version 9 on, -1 is returned without a
				// lookup.
				if (this.Connection.Version.Major < 9)
				{
					if (properties == null)
					{
						getProperties();
					}
					result = (int)properties["MaxHistRows"];
				}

				return result;
			}
		}

		/// <summary>
		/// Gets the remote history server.
		/// </summary>
		/// <returns>Some MPs have set this to some other server and not the local one.</returns>
		public string RemHistServer
		{
			get		// This is probably not needed due - MP v.1 does not exist in a "real"
					// 2005 environment, although this property will be left in.
			{
				string result = string.Empty;

				if (this.Connection.Version.Major < 9)
				{
					if (properties == null)
					{
						getProperties();
					}
					result = (string)properties["RemHistServer"];
				}

				return result;
			}
		}

		/// <summary>
		/// Gets the maximum number of history rows (on the remote server).
		/// </summary>
		/// <returns>Only relevant if a remote hist server is being used.</returns>
		public int MaxRemHistRows
		{
			get		// This is probably not needed due - MP v.1 does not exist in a "real"
					// 2005 environment, although this property will be left in.
			{
				int result = -1;

				if (this.Connection.Version.Major < 9)
				{
					if (properties == null)
					{
						getProperties();
					}
					result = (int)properties["MaxRemHistRows"];
				}

				return result;
			}
		}

		/// <summary>
		/// Gets a user defined int property.
		/// </summary>
		/// <returns>Not used as of now, must be MP v.1 as well. But will be left.</returns>
		public int UserDefined1
		{
			get		// This is probably not needed due - MP v.1 does not exist in a "real"
					// 2005 environment, although this property will be left in.
			{
				int result = -1;

				if (this.Connection.Version.Major < 9)
				{
					if (properties == null)
					{
						getProperties();
					}
					result = (int)properties["UserDefined1"];
				}

				return result;
			}
		}

		/// <summary>
		/// Gets a user defined nvarchar(100) property.
		/// </summary>
		/// <returns>Not used as of now, must be MP v.1 as well. But will be left.</returns>
		public string UserDefined2
		{
			get		// This is probably not needed due - MP v.1 does not exist in a "real"
					// 2005 environment, although this property will be left in.
			{
				string result = string.Empty;

				if (this.Connection.Version.Major < 9)
				{
					if (properties == null)
					{
						getProperties();
					}
					result = (string)properties["UserDefined2"];
				}

				return result;
			}
		}

		/// <summary>
		/// Gets a user defined datetime property.
		/// </summary>
		/// <returns>Not used as of now, must be MP v.1 as well. But will be left.</returns>
		public DateTime UserDefined3
		{
			get		// This is probably not needed due - MP v.1 does not exist in a "real"
					// 2005 environment, although this property will be left in.
			{
				// DateTime.MinValue stands for no value on version 9 and later.
				DateTime result = DateTime.MinValue;
				
				if (this.Connection.Version.Major < 9)
				{
					if (properties == null)
					{
						getProperties();
					}
					result = (DateTime)properties["UserDefined3"];
				}

				return result;
			}
		}

		/// <summary>
		/// Gets a user defined uniqueidentifier property.
		/// </summary>
		/// <returns>Not used as of now, must be MP v.1 as well. But will be left.</returns>
		public string UserDefined4
		{
			get		// This is probably not needed due - MP v.1 does not exist in a "real"
					// 2005 environment, although this property will be left in.
			{
				string result = string.Empty;
				
				if (this.Connection.Version.Major < 9)
				{
					if (properties == null)
					{
						getProperties();
					}
					result = (string)properties["UserDefined4"];
				}

				return result;
			}
		}

		/// <summary>
		/// Gets log shipping status.
		/// </summary>
		/// <returns>Tells if log shipping has been enabled for a MP, true - log shipping
		/// has been enable.</returns>
		public bool LogShipStat
		{
			get		// This is probably not needed due - MP v.1 does not exist in a "real"
					// 2005 environment, although this property will be left in.
			{
				bool result = false;

				if (this.Connection.Version.Major < 9)
				{
					if (properties == null)
					{
						getProperties();
					}
					// Relies on the query handler having replaced the raw "1" with the localized
					// True text; before that replacement this is false.
					result = ((string)properties["LogShipStat"]).Equals(localizedTrue);
				}

				return result;
			}
		}

		#endregion

		/// <summary>
		/// Init...
		/// </summary>
		public static void Init()
		{
			// The 2K query serves servers from 8.0; the 2005 query is added for 9.0 and later.
			maintPlanPropertiesSql = new Sql(typeof(MaintPlanPropertiesTrl), "MaintPlanProperties",
				"List Maintenance Plan Properties", MaintenancePlans.MaintPlanProperties2K, "SqlServer",
				"8.0");

			maintPlanPropertiesSql.Add(MaintenancePlans.MaintPlanProperties2005,
				"SqlServer", "9.0");
		}
	}
}
