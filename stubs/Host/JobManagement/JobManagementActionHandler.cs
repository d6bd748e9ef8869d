// Stand-in for the host IDE's job management actions: what a plug-in does to create, alter, run and schedule jobs.
using System;
using Quest.Toad.Trl;

namespace Quest.Toad.JobManagement
{
	/// <summary>The job actions of the connected database type; the plug-in sets Instance to its implementation (the base does no work of its own).</summary>
	public abstract class JobManagementActionHandler
	{
		/// <summary>The handler the host's job manager calls.</summary>
		public static JobManagementActionHandler Instance { get; set; }

		public virtual void CreateJob(object sender, ITrl contextTrl) { }
		public virtual void AlterJob(object sender, ITrl[] trls) { }
		public virtual void DropJob(object sender, ITrl[] trls) { }
		public virtual void StartJob(object sender, ITrl[] trls) { }
		public virtual void StopJob(object sender, ITrl[] trls) { }
		public virtual void JobEnable(object sender, ITrl[] trls) { }
		public virtual void JobDisable(object sender, ITrl[] trls) { }
		public virtual void AlterJobSchedule(object sender, ITrl[] jobTrls, ITrl scheduleTrl) { }
		public virtual void DropJobSchedule(object sender, ITrl[] jobTrls, ITrl scheduleTrl) { }

		/// <summary>Enables the jobs, then calls back (to refresh the caller's view).</summary>
		public virtual void JobEnable(object sender, ITrl[] trls, Action callBackAction)
		{
			JobEnable(sender, trls);
			if (callBackAction != null) callBackAction();
		}

		/// <summary>Disables the jobs, then calls back (to refresh the caller's view).</summary>
		public virtual void JobDisable(object sender, ITrl[] trls, Action callBackAction)
		{
			JobDisable(sender, trls);
			if (callBackAction != null) callBackAction();
		}
	}
}
