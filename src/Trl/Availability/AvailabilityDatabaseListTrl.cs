using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Trl;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Trl.Availability
{
	//Database trl for browsing Availability Databases for particular Availability Replica
public sealed class AvailabilityDatabaseListTrl : SSFilteredSqlTrl, ITrlExtraColumnsAvailable, ITrlImages, ITrlType, ITrlHelpTopic
{
	/// <summary>
	/// Stays null until Init has run; only SQL Server 11.0 text is registered for it.
	/// </summary>
	private static Sql availDatabasesListSql;

		// Summary:
		//       Returns TRL to the source object
		//
		// Parameters:
		//     trl:
		//        replica trl
	public AvailabilityDatabaseListTrl(string trl, IConnection conn) : base(trl, conn){
		// The locator stores the group id in Schema and the replica id in DatabaseObject, both as
		// "N"-format GUIDs written by GetTrlLocation.
		TrlReadOnlyParser trlReadOnlyParser = new TrlReadOnlyParser(trl);
		// When either part is missing, no Sql and no parameters are set, so this source has no
		// query to run.
		if (trlReadOnlyParser.Schema != null && trlReadOnlyParser.DatabaseObject != null)
		{
			// Guid.Parse throws on text that is not a GUID, so a malformed locator fails here
			// inside the constructor.
			var guid = Guid.Parse(trlReadOnlyParser.Schema);
			var guid2 = Guid.Parse(trlReadOnlyParser.DatabaseObject);
			base.Sql = availDatabasesListSql;
			Parameters = new object[2]
			{
				new SqlParameter
				{
					// The ids are sent typed as uniqueidentifier, not as strings.
					ParameterName = "@AvailabilityGroupId",
					SqlDbType = SqlDbType.UniqueIdentifier,
					DbType = DbType.Guid,
					Value = guid
				},
				new SqlParameter
				{
					ParameterName = "@AvailabilityReplicaId",
					SqlDbType = SqlDbType.UniqueIdentifier,
					DbType = DbType.Guid,
					Value = guid2
				}
			};
		}
	}

		// Summary:
		//     Gets the name of the source
	public override string Name{ get{ return Strings.GetLocalizedName("Databases"); } }

		// Summary:
		//     Encapsulates a FastTable to provide LiveModule functionality
	protected override object EncapsulateData(object data){ return new SqlServerListCache(this, data); }// Summary:
		//     Create a new trl given a FastRow from the event data returned when processing
		//     the Query Result Event
	protected override ITrl CreateTrl(FastRow row){
		// The replica id is parsed again from the locator, and a missing or non-GUID value throws.
		// Health and failover readiness fall back to -1 when the column is absent or null, and the
		// role is always set to Unknown.
		var availabilityDatabaseTrl = AvailabilityDatabaseTrl.GetTrl(Connection, Guid.Parse(base.Parser.DatabaseObject), ((SqlGuid)row[ConstStrings.SqlTrlColumnName_Id]).Value, (string)row[ConstStrings.SqlTrlColumnName_Name], (EnumAvailabilityHealthState)DoeUtils.ReadIntField(row, "SynchronizationHealth", -1), EnumAvailabilityReplicaRole.Unknown, (EnumAvailabilityFailover)DoeUtils.ReadIntField(row, "IsFailoverReadness", -1));
		return availabilityDatabaseTrl;
	}// Summary:
		//     Gets whether the source prefers to keep a count of the number of rows in the
		//     tool node
	protected override bool HasCount{ get { return true; } }// Summary:
		//     Gets the string to use for seperating the filter from the rest of the statement
	protected override string FilterString{ get { return "WHERE"; } }// Summary:
		//     Gets the collection of extra columns that are available for grid
	public List<TrlExtraColumn> ExtraColumnsAvailable{ get{ return new List<TrlExtraColumn>{ new SimpleExtraColumn(Global.GetString(typeof(AvailabilityDatabaseListTrl), "Database ID"), "dbcs.group_database_id", false), new SimpleExtraColumn(Global.GetString(typeof(AvailabilityDatabaseListTrl), "Health"), "ISNULL(CAST(dbr.synchronization_health AS int), -1)", false), new SimpleExtraColumn(Global.GetString(typeof(AvailabilityDatabaseListTrl), "Failover Readiness"), "ISNULL(dbcs.is_failover_ready, 0)", false) }; } }// Summary:
		//     Gets the index to use with Image List
	public int ImageIndex{ get { return 206; } }// Summary:
		//     Gets the index to use with Image List
	public int SelectedImageIndex{ get { return ImageIndex; } }// Summary:
		//     Gets the index to use with the State Image List
	public int StateImageIndex{ get { return -1; } }// Summary:
		//     Gets whether this object is relative to the current database
	public bool InSchema{ get { return false; } }// Summary:
		//     Gets the name of the tool used for this object's node
	public string ParentDescription{ get{ return null; } }

		// Summary:
		//     Returns the subfolder for this source
	public string SubFolder{ get { return null; } }// Summary:
		//     Gets the string for help topic
	public string HelpTopic{ get { return @"Database_Browser\Object_Explorer.htm"; } }// Summary:
		//     Gets the string for help file
	public string HelpFile{ get { return "Toad.chm"; } }

		// Summary:
		//     Function called when the extended properties framework is initialized
	public static void Init(){ availDatabasesListSql = new Sql(typeof(AvailabilityDatabaseListTrl), "ListAvailabilityDatabases", "List SQL Server All Availability Databases of Replica", Quest.Toad.SqlServer.Query.Availability.AvailabilityDatabaseList2012, "SqlServer", "11.0"); }

		// Summary:
		//     Get the TRL to the availability databases of a replica for a given connection
		//
		// Parameters:
		//   connection:
		//     A connection
		//
		//   guidGroupId:
		//     The Id of Availability Group
		//
		//   guidReplicaId:
		//     The Id of Availability Replica
	public static string GetTrlLocation(IConnection connection, Guid guidGroupId, Guid guidReplicaId){ return new TrlParser(connection.TypeTrl) { Type = "AVAILABILITYDATABASE", Schema = guidGroupId.ToString("N"), DatabaseObject = guidReplicaId.ToString("N") }.Trl; }

		// Summary:
		//     Gets a trl to the availability databases of a replica for a given connection
		//
		// Parameters:
		//   connection:
		//     A connection
		//
		//   guidGroupId:
		//     The Id of Availability Group
		//
		//   guidReplicaId:
		//     The Id of Availability Replica
	public static AvailabilityDatabaseListTrl GetTrl(IConnection connection, Guid guidGroupId, Guid guidReplicaId){ return new AvailabilityDatabaseListTrl(GetTrlLocation(connection, guidGroupId, guidReplicaId), connection); }
}
}
