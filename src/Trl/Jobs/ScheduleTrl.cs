/*
 * Represents one SQL Agent schedule in the object tree. Its location carries the schedule id in
 * both the schema and object parts, and the schedule name in the second Extra entry; the
 * constructor and Description read the name back from there. Child nodes add properties and script
 * views. RecreateSource builds a create-like script from the schedule list, and the drop support
 * emits an sp_delete_schedule call by id.
 */
using System;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Job;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Jobs
{
	public sealed class ScheduleTrl : LhsObjectTrl, ITrlSource, ITrlDrop, ITrlDropOption
	{
		public ScheduleTrl(string trl, Db.IConnection conn)
			: base(trl, conn)
		{
			Name = Parser.Extra[1]; // schedule name
		}

		/// <summary>A schedule belongs to the server's Agent, as a job does: the schema part of its location is its id.</summary>
		public override bool InSchema
		{
			get { return false; }
		}

		protected override TrlCollection GetListOfTrls()
		{
			// Children are addressed by appending /PROPERTIES and /SCRIPT to this node's location.
			ITrl propTrl = new SchedulePropertiesTrl(Location + "/PROPERTIES",
				Connection);

			ITrl scriptTrl = new ScheduleObjectScriptTrl(Location + "/SCRIPT", Connection);

			return new TrlCollection(new ITrl[2] { propTrl, scriptTrl });
		}

		protected override int GetImageIndex()
		{
			return 460; // Schedule
		}

		public override string Description
		{
			get
			{
				return Strings.GetLocalizedName("{0} {1}", Strings.GetLocalizedName("Schedule"), Parser.Extra[1]);
			}
			set
			{ }
		}

		#region ITrlSource Members

		public string Source
		{
			get
			{
				return "Current implementation of ScheduleTrl.Source property";
			}
		}

		public string RecreateSource
		{
			get
			{
				// int.Parse throws if the schema part is not numeric; the name from the location
				// is applied before the script is generated.
				ScheduleProperties schedule = ScheduleListTrl.GetScheduleListTrl(this.Connection).GetSchedule(int.Parse(this.Parser.Schema));
				schedule.ActionType = Doe.Common.Enums.EnumActionType.CreateLike;
				schedule.Name = this.Parser.Extra[1];
				return schedule.GenerateScript(false);
			}
		}

		#endregion

		#region ITrlDrop Members

		object ITrlDropOption.DropOptions
		{
			get
			{
				return new ScheduleDropOptions();
			}
		}

		object ITrlDropOption.GenerateSqlDropOptions
		{
			get
			{
				// Script generation and the drop dialog use the same fresh default options.
				return ((ITrlDropOption)this).DropOptions;
			}
		}

		string ITrlDrop.GetDropSql(object options)
		{
			ScheduleDropOptions opts = options as ScheduleDropOptions;
			// Missing options, or options of another type, fall back to a new ScheduleDropOptions.
			if (opts == null)
			{
				opts = new ScheduleDropOptions();
			}
			int scheduleId;
			// If the schema part is not a number, TryParse leaves scheduleId at 0 and that value
			// goes into the SQL.
			int.TryParse(Parser.Schema, out scheduleId);
			// For id 12 with ForceDelete set, this yields EXEC msdb..sp_delete_schedule
			// @schedule_id = 12, @force_delete = 1;
			string result =
@"EXEC msdb..sp_delete_schedule @schedule_id = " + scheduleId + (opts != null && opts.ForceDelete ? ", @force_delete = 1;" : ";");

			return result;
		}

		public ITrl[] GetDropExtraTrls(object options)
		{
			return null;
		}
		#endregion

		#region Static Methods

		public static string GetScheduleTrlLocation(Db.IConnection connection, string scheduleName, string schedule_id)
		{
			TrlParser parser = TrlHelper.GetParser(connection);
			// Schema and DatabaseObject both hold the id, and Extra[1] holds the name the
			// constructor reads.
			parser.Schema = schedule_id;
			parser.Extra = new string[] {string.Empty, scheduleName};
			parser.DatabaseObject = schedule_id;
			parser.Type = "SCHEDULE";
			return parser.Trl;
		}

		public static ScheduleTrl GetScheduleTrl(Db.IConnection connection, string scheduleName, string schedule_id)
		{
			string location = GetScheduleTrlLocation(connection, scheduleName, schedule_id);
			ScheduleTrl trl = new ScheduleTrl(location, connection);
			return trl;
		}

		#endregion
	}
}
