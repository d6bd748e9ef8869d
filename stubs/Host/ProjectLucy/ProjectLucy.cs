// Stand-in for the host's workload-analysis adapter base of a scheme.
namespace Quest.Toad.ProjectLucy
{
	public abstract class ProjectLucyAdapter
	{
	}
}
