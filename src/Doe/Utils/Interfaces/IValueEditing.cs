/*
 * Exposes an IsEditableValue delegate for callers to invoke.
 */
namespace Quest.Toad.SqlServer.Doe.Utils.Interfaces
{
	public interface IValueEditing
	{
		IsEditableValue IsEditableValueDelegate { get; }
	}
}
