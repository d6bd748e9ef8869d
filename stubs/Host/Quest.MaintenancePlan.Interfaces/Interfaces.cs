// Stand-in for the maker's maintenance plan library: the plans of a server, their history and their runs.
using System;
using Quest.MaintenancePlan.Interfaces.Delegates;
using Quest.MaintenancePlan.Interfaces.Edit;
using Quest.MaintenancePlan.Interfaces.Enumerations;

namespace Quest.MaintenancePlan.Interfaces
{
	/// <summary>A maintenance plan stored on a server.</summary>
	public interface IPlan
	{
		Guid ID { get; }
		string Name { get; }
		string Description { get; }
		string Owner { get; }
		DateTime CreateDate { get; }
	}

	/// <summary>One logged run of a subplan.</summary>
	public interface IHistoryItem
	{
		string ServerName { get; }
		string PlanName { get; }
		string SubplanName { get; }
		TimeSpan Duration { get; }
		DateTime StartTime { get; }
		DateTime FinishTime { get; }
		RunResult Result { get; }
		int ErrorNumber { get; }
		string ErrorMessage { get; }
	}

	/// <summary>Work that runs in the background and reports when it ends.</summary>
	public interface INotifyWorker
	{
		event NotifyWorkCompleteHandler NotifyWorkComplete;
		void Execute();
	}

	/// <summary>The maintenance plans of one server.</summary>
	public interface IMPServer
	{
		IPlan[] MaintenancePlans { get; }
		IPlanEdit CreatePlan();
		IPlanEdit CreateLike(IPlan plan);
		IPlanEdit LoadPlan(IPlan plan);
		void RemovePlan(IPlan plan);
		INotifyWorker ExecutePlan(IPlan plan);
		IHistoryItem[] GetHistory();
		IHistoryItem[] GetHistory(IPlan plan);
	}
}
