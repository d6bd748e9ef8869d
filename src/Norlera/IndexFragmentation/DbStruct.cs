
/*
 * Groups a connection name and host with a list of database names.
 */
using System.Collections.Generic;

namespace Quest.Toad.SqlServer.Norlera.IndexFragmentation
{
	internal struct DbStruct
	{
		internal string ConnectionName;

		internal string Host;

		internal List<string> Databases;
	}
}
