/*
 * Supplies a non-generic enumerator over an object's properties.
 */
using System.Collections;

namespace Quest.Toad.SqlServer.Doe.Utils.Interfaces
{
	public interface IPropertiesEnumerable
	{
		IEnumerator GetPropertiesEnumerator();
	}
}
