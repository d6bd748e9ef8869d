// Stand-in for the maker's maintenance plan library: the error it raises when a plan can't be read or saved.
using System;

namespace Quest.MaintenancePlan
{
	[Serializable]
	public class MaintenancePlanException : Exception
	{
		public MaintenancePlanException(string message)
			: base(message)
		{
		}

		public MaintenancePlanException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
