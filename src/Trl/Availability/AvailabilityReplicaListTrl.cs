/*
 * Lists the replicas of one availability group as a folder node whose children come from a SQL
 * query. Init must run first to build the shared static query. The constructor then binds that
 * query to the group id, parsed from the Schema part of the location and passed as a
 * uniqueidentifier parameter. CreateTrl turns each result row into a replica node, reading id,
 * name, health, role, failover mode, availability mode and the IsLocal flag. GetTrlLocation and
 * GetTrl produce the location that AvailabilityGroupTrl uses for its single child.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.Data.SqlTypes;

using Quest.FastData;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Util;

using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Trl.Availability
{
	public sealed class AvailabilityReplicaListTrl : SSFilteredSqlTrl, ITrlExtraColumnsAvailable, ITrlImages, ITrlType, ITrlHelpTopic
	{
		/// <summary>
		/// Shared by every instance, and null until Init has run.
		/// </summary>
		private static Sql availReplicasListSql;

		public AvailabilityReplicaListTrl(string trl, IConnection conn) : base(trl, conn)
		{
			var p = new TrlReadOnlyParser(trl);
			// Without a Schema part neither a query nor a parameter is set, which leaves whatever
			// the base class holds.
			if (p.Schema != null)
			{
				var guid = Guid.Parse(new TrlReadOnlyParser(trl).Schema);
				Sql = availReplicasListSql;
				Parameters = new object[]
					{
						new SqlParameter("@AvailabilityGroupId", SqlDbType.UniqueIdentifier) { DbType = DbType.Guid, Value = guid }
					};
			}
		}

		public override string Name
		{
			get { return SqlServer.Common.Strings.GetLocalizedName("Replicas"); }
		}

		protected override object EncapsulateData(object data)
		{
			return new SqlServerListCache(this, data);
		}

		/// <summary>
		/// Parser.Schema must parse as a Guid here as well, since every child replica is keyed by
		/// its group id.
		/// </summary>
		protected override ITrl CreateTrl(FastRow row)
		{
			var guidAvailabilityGroupId = Guid.Parse(base.Parser.Schema);
			// IsLocal may be SQL NULL; NULL and false both count as not local in the last
			// argument.
			var replicaOwnerType = (SqlBoolean)DoeUtils.ReadSqlBooleanField(row, "IsLocal");
			// Each integer column falls back to 0, the default passed to ReadIntField, before it
			// is cast to its enum.
			var trl = AvailabilityReplicaTrl.GetTrl(
													Connection,
													guidAvailabilityGroupId, 
													((SqlGuid)row[ConstStrings.SqlTrlColumnName_Id]).Value,
													(string)(object)row[ConstStrings.SqlTrlColumnName_Name],
													(EnumAvailabilityHealthState)DoeUtils.ReadIntField(row, "SynchronizationHealth", 0),
													(EnumAvailabilityReplicaRole)DoeUtils.ReadIntField(row, "Role", 0),
													(EnumAvailabilityFailover)DoeUtils.ReadIntField(row, "FailoverMode", 0),
													(EnumAvailabilityMode)DoeUtils.ReadIntField(row, "AvailabilityMode", 0),
													!replicaOwnerType.IsNull && replicaOwnerType.Value
												);
			return trl;
		}

		protected override bool HasCount
		{
			get { return true; }
		}

		protected override String FilterString
		{
			get { return "WHERE"; }
		}

		public List<TrlExtraColumn> ExtraColumnsAvailable
		{
			get 
			{
				var columns = new List<TrlExtraColumn>();

				// Each extra column pairs a localized caption with a SQL expression over the ar
				// and arst aliases. The ISNULL expressions substitute fixed fallback values where
				// the column is NULL, and Role also passes true to SimpleExtraColumn.
				columns.Add(new SimpleExtraColumn(Global.GetString(typeof (AvailabilityReplicaListTrl), "Replica ID"), "ar.replica_id"));
				columns.Add(new SimpleExtraColumn(Global.GetString(typeof(AvailabilityReplicaListTrl), "Role"), "ISNULL(arst.role, 3)", true));
				columns.Add(new SimpleExtraColumn(Global.GetString(typeof (AvailabilityReplicaListTrl), "Health"), "ISNULL(CAST(arst.synchronization_health AS int), -1)"));
				columns.Add(new SimpleExtraColumn(Global.GetString(typeof(AvailabilityReplicaListTrl), "Failover Mode"), "ISNULL(ar.failover_mode, 2)"));

				return columns;
			}
		}

	    #region ITrlImages Members

		public int ImageIndex
		{
			get { return 0x54; }
		}

		public int SelectedImageIndex
		{
			// The selected icon is the same as the normal one.
			get { return ImageIndex; }
		}

		public int StateImageIndex
		{
			get { return -1; }
		}

		#endregion

        #region ITrlType Members

        public bool InSchema
		{
			get { return false; }
		}

		public string ParentDescription
		{
			get { return null; }
		}

		public string SubFolder
		{
			get { return null; }
		}

		#endregion

        #region ITrlHelpTopic Members

        /// <summary>
        /// Path of the help page inside the help file named by HelpFile.
        /// </summary>
        public string HelpTopic
        {
            get { return "Database_Browser\\Object_Explorer.htm"; }
        }

        public string HelpFile
        {
            get { return "Toad.chm"; }
        }

        #endregion

        public static void Init()
		{
            // Must run before any instance is constructed, because each constructor copies this
            // field into Sql at that moment.
            availReplicasListSql = new Sql(typeof(AvailabilityReplicaListTrl), "ListAvailabilityReplicas", "List SQL Server All Availability Replicas of Replica", Query.Availability.AvailabilityReplicaList2012, "SqlServer", "11.0");
		}

        public static string GetTrlLocation(IConnection connection, Guid guidGroupId)
        {
            var parser = new TrlParser(connection.TypeTrl);
            parser.Type = "AVAILABILITYREPLICA";
            // The N format writes the Guid as 32 hex digits without dashes, and the constructor
            // parses it back from this form.
            parser.Schema = guidGroupId.ToString("N");

            return parser.Trl;
        }

        public static AvailabilityReplicaListTrl GetTrl(IConnection connection, Guid ownGroupId)
        {
            return new AvailabilityReplicaListTrl(AvailabilityReplicaListTrl.GetTrlLocation(connection, ownGroupId), connection);
        }
	}
}
