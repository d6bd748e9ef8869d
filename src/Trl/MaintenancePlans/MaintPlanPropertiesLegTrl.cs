/*
 * Shows and exposes the properties of one legacy maintenance plan. Init must run first, because it
 * builds the static query that each constructor assigns, with the parser's Schema value bound as
 * @PlanID. When the query finishes, the handler gives the columns localized captions and turns the
 * SQL Server 2000 LogShipStat flag into localized true/false text before handing off to the base
 * handler. The public properties load the plan's values on first access. Values that legacy plans
 * lack come back as fixed defaults, and so do the 2000-only fields on servers of major version 9
 * or later.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Quest.FastData;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Db;
using Microsoft.Win32;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Trl.MaintenancePlans
{
	/// <summary>
	/// Trl used to retrieve properties for legacy maintenance plans
	/// </summary>
	internal sealed class MaintPlanPropertiesLegTrl : BaseObjPropertiesTrl
	{
		/// <summary>
		/// Shared by every instance and built once by Init; it stays null until Init has run.
		/// </summary>
		private static Sql maintPlanPropertiesSql;

		public MaintPlanPropertiesLegTrl(string trl, IConnection conn) : base(trl, conn)
		{
			HelpFile = "Toad.chm";
			HelpTopic = @"Database_Browser\Object_Explorer.htm";
			Name = Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Properties");
			// Takes whatever the static field holds right now, so an instance built before Init
			// gets no query.
			Sql = maintPlanPropertiesSql;
			// The plan ID parameter is taken from the parser's Schema part, not from its
			// object-name part.
			Parameters = new Object[] {new SqlParameter("@PlanID", Parser.Schema) };
		}
		#region Trl init

		/// <summary>
		/// Does nothing, not even the base handler, when the result table is null or has no
		/// columns. Renames and the LogShipStat rewrite happen before the base call, so the base
		/// handler sees the final captions and values.
		/// </summary>
		protected override void QueryDone_EventHandler(object sender, EventArgs e)
		{
			FastTable resultTable = FastTable;
			if (resultTable != null && resultTable.Columns.Count > 0)
			{
				// Load mode brackets the caption renames and is closed before the row value is
				// rewritten.
				resultTable.BeginLoadData();

				//rename the columns
				resultTable.RenameCaption("PlanID", Global.GetString(typeof(MaintPlanPropertiesLegTrl), "ID"));
				resultTable.RenameCaption("Name", Global.GetString(typeof(MaintPlanPropertiesLegTrl), "Name"));
				resultTable.RenameCaption("Owner", Global.GetString(typeof(MaintPlanPropertiesLegTrl), "Owner"));
				resultTable.RenameCaption("DateCreated", Global.GetString(typeof(MaintPlanPropertiesLegTrl), "Creation date"));
				resultTable.RenameCaption("MaxHistRows", Global.GetString(typeof(MaintPlanPropertiesLegTrl), "Max history rows"));
				resultTable.RenameCaption("RemHistServer", Global.GetString(typeof(MaintPlanPropertiesLegTrl), "Remote history server"));
				resultTable.RenameCaption("MaxRemHistRows", Global.GetString(typeof(MaintPlanPropertiesLegTrl), "Max remote history rows"));
				resultTable.RenameCaption("UserDefined1", Global.GetString(typeof(MaintPlanPropertiesLegTrl), "User defined (int)"));
				resultTable.RenameCaption("UserDefined2", Global.GetString(typeof(MaintPlanPropertiesLegTrl), "User defined (nvarchar(100))"));
				resultTable.RenameCaption("UserDefined3", Global.GetString(typeof(MaintPlanPropertiesLegTrl), "User defined (datetime)"));
				resultTable.RenameCaption("UserDefined4", Global.GetString(typeof(MaintPlanPropertiesLegTrl), "User defined (uniqueidentifier)"));

				//only SqlServer 2K has LogShipStat
				if (this.Connection.Version.Major < 9)
				{
					resultTable.RenameCaption("LogShipStat", Global.GetString(typeof(MaintPlanPropertiesLegTrl), "Log shipping status"));
				}

				resultTable.EndLoadData();

				// Only the first row is touched, because the query is expected to describe one
				// plan.
				if (resultTable.Rows.Count > 0)
				{
					FastRow row = resultTable.Rows[0];

					//only SqlServer 2K has LogShipStat
					if (this.Connection.Version.Major < 9)
					{
						//localize LogShipStat value
						row["LogShipStat"] = ((String)row["LogShipStat"]).Equals("1") ? localizedTrue : localizedFalse;
					}
				}

				// Runs only inside the non-empty branch; an empty result never reaches the base
				// handler.
				base.QueryDone_EventHandler(sender, e);
			}
		}
		#endregion 

		#region Public interface
		/// <summary>
		/// The stored value is a SqlGuid, so it is unwrapped with .Value; a SQL NULL there would
		/// throw instead of returning Guid.Empty.
		/// </summary>
		public Guid ID
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}
				return ((SqlGuid)properties["PlanID"]).Value;
			}
		}
		public string PlanName
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}
				return (string) properties["Name"];
			}
		}
		public string Owner
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}
				return (string) properties["Owner"];
			}
		}
		public DateTime DateCreated
		{
			get
			{
				if (properties == null)
				{
					getProperties();
				}
				return (DateTime) properties["DateCreated"];
			}
		}
		public string PlanDescription
		{
			get
			{
				//not available for legacy
				return string.Empty;
			}
		}
		public int VersionMajor
		{
			get
			{
				//not available for legacy
				return -1;
			}
		}	
		public int VersionMinor
		{
			get
			{
				//not available for legacy
				return -1;
			}
		}
		public int VersionBuild
		{
			get
			{
				//not available for legacy
				return -1;
			}
		}
		public string VersionComments
		{
			get
			{
				//not available for legacy
				return string.Empty;
			}
		}
		/// <summary>
		/// On major version 9 and later this returns -1 without loading anything, because the newer
		/// query has no such column. The same pattern gives -1, string.Empty or DateTime.MinValue
		/// in the properties below.
		/// </summary>
		public int MaxHistRows
		{
			get
			{
				if (this.Connection.Version.Major < 9)
				{
					if (properties == null)
					{
						getProperties();
					}
					return (int) properties["MaxHistRows"];
				}
				else
				{
					return -1;
				}
			}
		}
		public string RemHistServer
		{
			get
			{
				if (this.Connection.Version.Major < 9)
				{
					if (properties == null)
					{
						getProperties();
					}
					return (string) properties["RemHistServer"];
				}
				else
				{
					return string.Empty;
				}
			}
		}
		public int MaxRemHistRows
		{
			get
			{
				if (this.Connection.Version.Major < 9)
				{
					if (properties == null)
					{
						getProperties();
					}
					return (int)properties["MaxRemHistRows"];
				}
				else
				{
					return -1;
				}
			}
		}
		public int UserDefined1
		{
			get
			{
				if (this.Connection.Version.Major < 9)
				{
					if (properties == null)
					{
						getProperties();
					}
					return (int)properties["UserDefined1"];
				}
				else
				{
					return -1;
				}
			}
		}
		public string UserDefined2
		{
			get
			{
				if (this.Connection.Version.Major < 9)
				{
					if (properties == null)
					{
						getProperties();
					}
					return (string)properties["UserDefined2"];
				}
				else
				{
					return string.Empty;
				}
			}
		}
		public DateTime UserDefined3
		{
			get
			{
				if (this.Connection.Version.Major < 9)
				{
					if (properties == null)
					{
						getProperties();
					}
					return (DateTime)properties["UserDefined3"];
				}
				else
				{
					return DateTime.MinValue;
				}
			}
		}
		public string UserDefined4
		{
			get
			{
				if (this.Connection.Version.Major < 9)
				{
					if (properties == null)
					{
						getProperties();
					}
					return (string)properties["UserDefined4"];
				}
				else
				{
					return string.Empty;
				}
			}
		}
		/// <summary>
		/// Returns null, not false, on major version 9 and later, so callers can tell "not
		/// applicable" apart from "off".
		/// </summary>
		public bool? LogShipStat
		{
			get
			{
				if (this.Connection.Version.Major < 9)
				{
					if (properties == null)
					{
						getProperties();
					}

					// Compares with localizedTrue rather than "1", because the query-done handler
					// has already replaced the row's raw "1"/other value with localized text.
					return ((string)properties["LogShipStat"]).Equals(localizedTrue);
				}
				else
				{
					return null;
				}
			}
		}
        #endregion 


        /// <summary>
        /// The 2000 query is tied to SqlServer 8.0 and the 2005 legacy-plan query to 9.0. It must
        /// be called before any instance is constructed.
        /// </summary>
        public static void Init()
		{
			//legacy maintenance plan properties
			maintPlanPropertiesSql = new Sql(typeof(MaintPlanPropertiesLegTrl), "LegacyMaintPlanProperties", "List Legacy Maintenance Plan Properties", Query.MaintenancePlans.MaintPlanProperties2K, "SqlServer", "8.0");
			maintPlanPropertiesSql.Add(Query.MaintenancePlans.MaintPlanProperties2005Leg, "SqlServer", "9.0");
		}


	}

}
