// Stand-in for the host IDE's job management actions: what a plug-in does to create, alter, run and schedule jobs.
using System;
using Quest.Toad.Trl;

namespace Quest.Toad.JobManagement
{
	/// <summary>The job actions of the connected database type; the plug-in sets Instance to its implementation.</summary>
	public abstract class JobManagementActionHandler
	{
		/// <summary>The handler the host's job manager calls.</summary>
		public static JobManagementActionHandler Instance { get; set; }

		public abstract void CreateJob(object sender, ITrl contextTrl);
		public abstract void AlterJob(object sender, ITrl[] trls);
		public abstract void DropJob(object sender, ITrl[] trls);
		public abstract void StartJob(object sender, ITrl[] trls);
		public abstract void StopJob(object sender, ITrl[] trls);
		public abstract void JobEnable(object sender, ITrl[] trls, Action callBackAction);
		public abstract void JobDisable(object sender, ITrl[] trls, Action callBackAction);
		public abstract void AlterJobSchedule(object sender, ITrl[] jobTrls, ITrl scheduleTrl);
		public abstract void DropJobSchedule(object sender, ITrl[] jobTrls, ITrl scheduleTrl);
	}
}
