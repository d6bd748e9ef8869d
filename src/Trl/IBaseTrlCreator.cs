using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl
{
	/// <summary>
	/// Marks a trl that is created only through TrlHelperWTrlType: its locator is built by an
	/// IndependentObjectTrlParser from a base locator and an object type, and the trl itself by the
	/// class's own static factory. The type argument is the implementing trl class.
	/// </summary>
	public interface IBaseTrlCreator<TTrl>
		where TTrl : BaseTrl
	{
	}
}
