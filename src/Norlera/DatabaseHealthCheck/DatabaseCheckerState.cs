/*
 * Checker states; None is 0 and therefore the default value.
 */
using System.Data.Odbc;

namespace Quest.Toad.SqlServer.Norlera.DatabaseHealthCheck
{
	internal enum DatabaseCheckerState
	{
		None,

		Success,

		Error,

		Processing
	}
}
