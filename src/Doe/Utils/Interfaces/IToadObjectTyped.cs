/*
 * Exposes the ToadObjectType of the implementing object.
 */
using Quest.Toad.Db;

namespace Quest.Toad.SqlServer.Doe.Utils.Interfaces
{
	public interface IToadObjectTyped
	{
		ToadObjectType ObjectType{get;}
	}
}
