/*
 * Lists the property names to skip when properties are compared.
 */
using System.Collections.Generic;

namespace Quest.Toad.SqlServer.Doe.Utils.Interfaces
{
	public interface IPropertiesComparable
	{
		IList<string> CompareIgnorePropertiesNames{ get; }
	}
}
