// Stand-in for the host's background loading of Trl data through workflows: providers, monitors, conditions and the runtime per connection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.TrlLoading.Interfaces;

namespace Quest.Toad.TrlLoading.Interfaces
{
	/// <summary>An object a loading workflow asks for data by loading id (an enum member name).</summary>
	public interface ITrlLoadingDataProvier
	{
		IList GetInitialData(string sEnumValueName, IDictionary idicUserData);
	}

	/// <summary>An object told when a Trl a loading workflow loaded has its table.</summary>
	public interface ITrlUpdatedMonitorService
	{
		void TrlUpdated(ITrlUpdate itrlUpdate, Enum enumValue, FastTable fastTable);
	}
}

namespace Quest.Toad.TrlLoading.Services
{
	/// <summary>The data-exchange contract of the provider manager.</summary>
	[ExternalDataExchange]
	public interface ITrlLoadingDataProviderService
	{
		IList GetInitialData(Guid workflowInstanceId, string sEnumValueName, IDictionary idicUserData);
	}

	/// <summary>The providers of the running loading workflows, by workflow instance.</summary>
	public abstract class BaseTrlLoadingDataProviderManager : ITrlLoadingDataProviderService
	{
		private readonly Dictionary<Guid, ITrlLoadingDataProvier> providers = new Dictionary<Guid, ITrlLoadingDataProvier>();

		public void Add(Guid workflowInstanceId, ITrlLoadingDataProvier provider)
		{
			lock (providers) providers[workflowInstanceId] = provider;
		}

		public void Remove(Guid workflowInstanceId)
		{
			lock (providers) providers.Remove(workflowInstanceId);
		}

		public int Count { get { lock (providers) return providers.Count; } }

		public ITrlLoadingDataProvier this[Guid workflowInstanceId]
		{
			get
			{
				lock (providers)
				{
					ITrlLoadingDataProvier p;
					return providers.TryGetValue(workflowInstanceId, out p) ? p : null;
				}
			}
		}

		public virtual IList GetInitialData(Guid workflowInstanceId, string sEnumValueName, IDictionary idicUserData)
		{
			ITrlLoadingDataProvier p = this[workflowInstanceId];
			return p == null ? null : p.GetInitialData(sEnumValueName, idicUserData);
		}
	}

	/// <summary>The plain provider manager.</summary>
	public class TrlLoadingDataProviderManager : BaseTrlLoadingDataProviderManager
	{
	}
}

namespace Quest.Toad.TrlLoading.Conditions
{
	/// <summary>
	/// True when the loading id (the activity's name, or LoadingIdToCheck) is one of the mask's
	/// flags: a loading activity loads only then.
	/// </summary>
	public class IgnoreLoadTrlDataCondition : ActivityCondition
	{
		private readonly Enum mask;

		public IgnoreLoadTrlDataCondition(Enum mask) { this.mask = mask; }

		/// <summary>The loading id to check instead of the activity's name.</summary>
		public string LoadingIdToCheck { get; set; }

		public override bool Evaluate(Activity activity, IServiceProvider provider)
		{
			string id = LoadingIdToCheck ?? (activity == null ? null : activity.Name);
			if (mask == null || string.IsNullOrEmpty(id)) return false;
			Type enumType = mask.GetType();
			if (!Enum.IsDefined(enumType, id)) return false;
			long flag = Convert.ToInt64(Enum.Parse(enumType, id));
			long value = Convert.ToInt64(mask);
			return flag != 0 && (value & flag) == flag;
		}
	}
}

namespace Quest.Toad.TrlLoading.Enums
{
	public enum EnumTrlLoadingModes { Synchronously, Asynchronously }

	/// <summary>Asks an object to load its data on a connection, synchronously or not.</summary>
	public class ObjectLoadedEventArgs : EventArgs
	{
		public ObjectLoadedEventArgs(IConnection connection, EnumTrlLoadingModes loadingMode)
		{
			Connection = connection;
			LoadingMode = loadingMode;
		}

		public IConnection Connection { get; private set; }
		public EnumTrlLoadingModes LoadingMode { get; private set; }
	}
}

namespace Quest.Toad.TrlLoading.Utils
{
	/// <summary>The objects waiting for the Trls their workflows load, by workflow instance.</summary>
	public class BaseTrlUpdatedMonitorManager
	{
		private readonly Dictionary<Guid, ITrlUpdatedMonitorService> monitors = new Dictionary<Guid, ITrlUpdatedMonitorService>();

		public void Add(Guid workflowInstanceId, ITrlUpdatedMonitorService monitor)
		{
			lock (monitors) monitors[workflowInstanceId] = monitor;
		}

		public void Remove(Guid workflowInstanceId)
		{
			lock (monitors) monitors.Remove(workflowInstanceId);
		}

		/// <summary>Tells the workflow's monitor that a Trl has its table.</summary>
		public void TrlUpdated(Guid workflowInstanceId, ITrlUpdate trl, Enum loadingId, FastTable table)
		{
			ITrlUpdatedMonitorService monitor;
			lock (monitors) monitors.TryGetValue(workflowInstanceId, out monitor);
			if (monitor != null) monitor.TrlUpdated(trl, loadingId, table);
		}
	}

	/// <summary>Names the parameter that carries the event a caller waits on until its workflow completes.</summary>
	public static class TrlLoadingWaiter
	{
		public static readonly DependencyProperty WorkflowCompletedProperty =
			DependencyProperty.Register("WorkflowCompleted", typeof(AutoResetEvent), typeof(Activity));
	}
}

namespace Quest.Toad.Common.Workflows
{
	using Quest.Toad.TrlLoading.Enums;
	using Quest.Toad.TrlLoading.Utils;

	/// <summary>One workflow runtime per connection, with the loading services.</summary>
	public sealed class WorkflowRuntimeManager
	{
		private static readonly WorkflowRuntimeManager instance = new WorkflowRuntimeManager();
		private readonly Dictionary<IConnection, WorkflowRuntime> runtimes = new Dictionary<IConnection, WorkflowRuntime>();

		public enum EnumSheduleServices { Default, Manual }

		public static WorkflowRuntimeManager RuntimeManager { get { return instance; } }

		/// <summary>The scheduling the next runtime is asked for.</summary>
		public EnumSheduleServices SheduleServices { get; private set; }

		/// <summary>Sets (and gives) the scheduling the next runtime is asked for: manual when synchronous.</summary>
		public EnumSheduleServices DefineScheduleServiceMode(bool synchronously)
		{
			SheduleServices = synchronously ? EnumSheduleServices.Manual : EnumSheduleServices.Default;
			return SheduleServices;
		}

		public EnumTrlLoadingModes DefineTrlLoadingMode(bool synchronously) { return synchronously ? EnumTrlLoadingModes.Synchronously : EnumTrlLoadingModes.Asynchronously; }

		public WorkflowRuntime GetRuntime(IConnection connection)
		{
			lock (runtimes)
			{
				WorkflowRuntime runtime;
				if (!runtimes.TryGetValue(connection, out runtime))
				{
					runtime = new WorkflowRuntime();
					runtime.AddService(new ExternalDataExchangeService());
					runtime.AddService(new BaseTrlUpdatedMonitorManager());
					runtime.AddService(connection);
					runtime.StartRuntime();
					runtimes[connection] = runtime;
				}
				return runtime;
			}
		}

		/// <summary>Waits for the workflow to signal completion; a workflow that takes longer is terminated.</summary>
		public bool WaitOneResetEvent(AutoResetEvent resetEvent, TimeSpan timeout, WorkflowInstance workflowInstance)
		{
			if (resetEvent.WaitOne(timeout)) return true;
			try { workflowInstance.Terminate("Loading timed out."); } catch (InvalidOperationException) { }
			return false;
		}
	}
}
