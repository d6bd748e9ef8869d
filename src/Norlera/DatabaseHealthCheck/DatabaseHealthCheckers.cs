/*
 * Bit flags selecting health checks; for example, Maintenance with MissedIndexes gives 9.
 */
using System;

namespace Quest.Toad.SqlServer.Norlera.DatabaseHealthCheck
{
	[Flags]
	internal enum DatabaseHealthCheckers
	{
		None = 0, 

		Maintenance = 1, 

		LastIndexStats = 2, 

		ForwardedRecords = 4, 

		MissedIndexes = 8, 

		ImplicitConversions = 16
	}
}
