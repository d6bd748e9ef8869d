// Stand-in for the maker's common library: the valued-attribute contract.
namespace Torritix.Common
{
	/// <summary>An object that carries one value.</summary>
	public interface IValued<T>
	{
		T Value { get; }
	}
}
