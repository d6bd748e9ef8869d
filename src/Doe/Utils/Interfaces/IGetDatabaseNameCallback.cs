/*
 * Exposes a GetDatabaseNameDelegate for callers to invoke.
 */
using Quest.Toad.SqlServer.Doe.Common.DataTypes;

namespace Quest.Toad.SqlServer.Doe.Utils.Interfaces
{
	public interface IGetDatabaseNameCallback
	{
		GetDatabaseNameDelegate GetDatabaseNameMethod {get;}
    }
}
