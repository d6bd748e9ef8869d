/*
 * Health-check grid of missed indexes, loaded through DatabaseHCMissedIndexesTrl and otherwise
 * keeping the base grid's behavior.
 */
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Trl.Databases.HealthCheckTrls;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Norlera.DatabaseHealthCheck
{
	internal class MissedIndexesHealthCheckControl : BaseGridHealthCheckControl
	{
		protected override SqlTrl GetTrl(IConnection connection, string databaseName)
		{
			return DatabaseHCMissedIndexesTrl.GetTrl(connection, databaseName);
		}
	}
}
