// Stand-in for the maker's maintenance plan library: the outcome of one logged plan run.
namespace Quest.MaintenancePlan.Interfaces.Enumerations
{
	public enum RunResult
	{
		Unknown = 0,
		Succeeded,
		Failed
	}
}
