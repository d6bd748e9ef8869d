namespace Quest.Toad.SqlServer.Trl.MaintenancePlans
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Windows.Forms;

	using Quest.FastData;
	using Quest.Toad.Db;
	using Quest.Toad.SqlServer.LiveCache;
	using Quest.Toad.SqlServer.Query;
	using Quest.Toad.Trl;
	using Quest.Toad.Util;

	/// <summary>
	/// Trl for a maintenance plan list.
	/// </summary>
	public sealed class MaintPlanListTrl : SSFilteredSqlTrl, ITrlImages, ITrlHelpTopic, ITrlType, ITrlExtraColumnsAvailable
	{
		#region Variables
		private static Sql maintPlanListSql;
		#endregion

		#region Public Methods
		/// <summary>
		/// Constructor for the Maintenance Plan List Trl
		/// </summary>
		/// <param name="trl">the Trl</param>
		/// <param name="conn">the Connection</param>
		public MaintPlanListTrl(string trl, IConnection conn) : base(trl, conn)
		{
			this.Sql = maintPlanListSql;
		}
		#endregion

		#region Public Properties

		#region ISqlTrl Members

		public override string Name
		{
			get
			{
				return Common.Strings.GetLocalizedName("Maintenance Plans");
			}
		}
		#endregion

		/// <summary>
		/// Data decapsulation method.
		/// </summary>
		/// <param name="data">Data retrieved from cache server.</param>
		/// <returns>Data that can be used inside test.</returns>
		protected override object EncapsulateData(object data)
		{
			return new MaintPlanListCache(this, data);
		}

		protected override Quest.Toad.Trl.ITrl CreateTrl(Quest.FastData.FastRow row)
		{
			Quest.Toad.Trl.TrlParser parser = new Quest.Toad.Trl.TrlParser(this);
			// The plan ID goes into the Schema slot, which MaintPlanPropertiesTrl later reads as
			// @PlanID.
			parser.Schema = (string)row["PlanID"];
			parser.DatabaseObject = (string)row["Name"];

			// Servers older than 9 return no Legacy column, so isLegacy stays null there.
			bool? isLegacy = null;
			if (this.Connection.Version.Major >= 9)
			{
				isLegacy = (bool)row["Legacy"];
			}
			// Collapses null to false, so Value below never throws.
			isLegacy = isLegacy == true;

			MaintPlanTrl maintPlanTrl = new MaintPlanTrl(parser.Trl, this.Connection, isLegacy.Value);
			if (isLegacy.Value)
			{
				// Legacy plans are grouped under a separate localized subfolder.
				maintPlanTrl.SubFolder = Global.GetString(typeof(MaintPlanListTrl), "Legacy");
			}

			return maintPlanTrl;
		}

		protected override string FilterString
		{
			get
			{
				// SQL Server 2005 does not have need for this "special filter"
				if (this.Connection.Version.Major == 9)
				{
					return "WHERE";
				}
				else
				{
					return base.FilterString;
				}
				
			}
		}
		#region ITrlExtraColumnsAvailable Members

		/// <summary>
		/// Additional columns available for this TRL.
		/// </summary>
		public List<TrlExtraColumn> ExtraColumnsAvailable
		{
			get
			{
				List<TrlExtraColumn> list = new List<TrlExtraColumn>();
				if (this.Connection.Version.Major >= 9)
				{
					// The creation date column is named create_date from version 9 on and
					// date_created before it.
					list.Add(new SimpleExtraColumn(Global.GetString(typeof(MaintPlanListTrl), "Creation Date"), "create_date", false));
				}
				else
				{
					list.Add(new SimpleExtraColumn(Global.GetString(typeof(MaintPlanListTrl), "Creation Date"), "date_created", false));
				}
				return list;
			}
		}
		#endregion

		#region ITrlImages Members

		public int ImageIndex
		{
			get
			{
				// Fixed index into the shared image list; selected and normal icons are the same.
				return 483;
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

		#endregion

		#region ITrlHelpTopic Members

		/// <summary>
		/// Trl Help Topic
		/// </summary>
		public string HelpTopic
		{
			get
			{
				return "Automate_Maintenance_Tasks.htm";
			}
		}

		/// <summary>
		/// Trl Help File
		/// </summary>
		public string HelpFile
		{
			get
			{
				return "MaintPlans.chm";
			}
		}

		#endregion

		#region ITrlType Members

		public bool InSchema
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// In general this will not be used, but during create trl you can use it to indicate
		/// a different folder
		/// </summary>
		public string ParentDescription
		{
			get
			{
				return Quest.Toad.SqlServer.Common.Strings.GetLocalizedName("Management");
			}
		}

		public string SubFolder
		{
			get
			{
				return null;
			}
		}
		#endregion
		#endregion

		#region Static Methods

		/// <summary>
		/// Init...
		/// </summary>
		public static void Init()
		{
			// The 2005 list query replaces the 2K one from 9.0 on; it also supplies the Legacy
			// column CreateTrl reads.
			maintPlanListSql = new Sql(typeof(MaintPlanListTrl), "ListMaintPlans", "List Maintenance Plans",
				MaintenancePlans.MaintPlanList2K, "SqlServer", "8.0");

			maintPlanListSql.Add(MaintenancePlans.MaintPlanList2005,
				"SqlServer", "9.0");
		}

		#endregion
	}
}
