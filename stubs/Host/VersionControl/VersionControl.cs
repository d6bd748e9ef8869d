// Stand-in for the host's version-control extension point of a connection.
namespace Quest.Toad.VersionControl
{
	public interface IVersionControlExtension
	{
	}
}
