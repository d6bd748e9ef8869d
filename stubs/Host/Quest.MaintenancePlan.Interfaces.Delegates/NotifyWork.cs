// Stand-in for the maker's maintenance plan library: the completion report of background work.
using System;

namespace Quest.MaintenancePlan.Interfaces.Delegates
{
	public enum WorkCompleteResult
	{
		Succeeded,
		Failed
	}

	/// <summary>How background work ended.</summary>
	public class NotifyWorkCompleteArgs
	{
		public NotifyWorkCompleteArgs(WorkCompleteResult result, string resultMessage, Exception exception)
		{
			Result = result;
			ResultMessage = resultMessage;
			Exception = exception;
		}

		public WorkCompleteResult Result { get; private set; }
		public string ResultMessage { get; private set; }
		public Exception Exception { get; private set; }
	}

	/// <summary>Called when background work ends; the state is a NotifyWorkCompleteArgs.</summary>
	public delegate void NotifyWorkCompleteHandler(object state);
}
