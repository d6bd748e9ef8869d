// Stand-in for the host's loading activities: each waits for its loading id's item, loads the Trl and reports its table.
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using System.Workflow.Activities;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.TrlLoading.Services;
using Quest.Toad.TrlLoading.Utils;
using Quest.Toad.Common.Workflows;

namespace Quest.Toad.Common.Activities
{
	/// <summary>
	/// Loads one Trl of a loading workflow. The activity is named by its loading id; when its
	/// IgnoreCondition lets it load, it waits for the (loading id, location) item its owner
	/// enqueues under that name, reads the Trl's table and tells the workflow's monitor, then lets
	/// the provider react (it may enqueue more loadings).
	/// </summary>
	public class LoadTrlDataActivity : Activity, IActivityEventListener<QueueEventArgs>
	{
		public static readonly DependencyProperty IgnoreConditionProperty =
			DependencyProperty.Register("IgnoreCondition", typeof(ActivityCondition), typeof(LoadTrlDataActivity));

		public static readonly DependencyProperty LoadingModeProperty =
			DependencyProperty.Register("LoadingMode", typeof(object), typeof(LoadTrlDataActivity));

		public ActivityCondition IgnoreCondition
		{
			get { return (ActivityCondition)GetValue(IgnoreConditionProperty); }
			set { SetValue(IgnoreConditionProperty, value); }
		}

		public object LoadingMode
		{
			get { return GetValue(LoadingModeProperty); }
			set { SetValue(LoadingModeProperty, value); }
		}

		protected override void Initialize(IServiceProvider provider)
		{
			base.Initialize(provider);
			WorkflowQueuingService qs = (WorkflowQueuingService)provider.GetService(typeof(WorkflowQueuingService));
			if (!qs.Exists(Name)) qs.CreateWorkflowQueue(Name, true);
		}

		protected override ActivityExecutionStatus Execute(ActivityExecutionContext context)
		{
			ActivityCondition condition = IgnoreCondition;
			if (condition != null && !condition.Evaluate(this, context)) return ActivityExecutionStatus.Closed;

			return WaitForItem(context);
		}

		/// <summary>Processes the item enqueued under the activity's name, or waits for it.</summary>
		protected ActivityExecutionStatus WaitForItem(ActivityExecutionContext context)
		{
			WorkflowQueue queue = context.GetService<WorkflowQueuingService>().GetWorkflowQueue(Name);
			if (queue.Count > 0)
			{
				Process(context, queue.Dequeue());
				return ActivityExecutionStatus.Closed;
			}
			queue.RegisterForQueueItemAvailable(this);
			return ActivityExecutionStatus.Executing;
		}

		public void OnEvent(object sender, QueueEventArgs e)
		{
			ActivityExecutionContext context = (ActivityExecutionContext)sender;
			WorkflowQueue queue = context.GetService<WorkflowQueuingService>().GetWorkflowQueue(e.QueueName);
			queue.UnregisterForQueueItemAvailable(this);
			Process(context, queue.Dequeue());
			context.CloseActivity();
		}

		/// <summary>Loads the enqueued Trl and reports its table.</summary>
		protected virtual void Process(ActivityExecutionContext context, object item)
		{
			if (!(item is KeyValuePair<Enum, string>)) return;
			KeyValuePair<Enum, string> kv = (KeyValuePair<Enum, string>)item;
			IConnection connection = context.GetService<IConnection>();
			BaseSqlTrl trl = TrlScheme.CreateTrl(kv.Value, connection) as BaseSqlTrl;
			if (trl != null)
			{
				trl.BackgroundProcessing = false;
				FastTable table = trl.FastTable;
				BaseTrlUpdatedMonitorManager monitors = context.GetService<BaseTrlUpdatedMonitorManager>();
				if (monitors != null) monitors.TrlUpdated(WorkflowInstanceId, trl, kv.Key, table);
			}
			NotifyProvider(context, Name);
		}

		protected void NotifyProvider(ActivityExecutionContext context, string loadingId)
		{
			ExternalDataExchangeService edes = context.GetService<ExternalDataExchangeService>();
			BaseTrlLoadingDataProviderManager providers = edes == null ? null : (BaseTrlLoadingDataProviderManager)edes.GetService(typeof(BaseTrlLoadingDataProviderManager));
			if (providers != null) providers.GetInitialData(WorkflowInstanceId, loadingId, null);
		}
	}

	/// <summary>
	/// Loads a SQL object of a loading workflow: like a Trl loading, but the provider builds the
	/// object; the workflow's ScriptWorkflow collects the script activities.
	/// </summary>
	public class LoadSqlObjectActivity : LoadTrlDataActivity
	{
		public static readonly DependencyProperty ScriptWorkflowProperty =
			DependencyProperty.Register("ScriptWorkflow", typeof(CompositeActivity), typeof(LoadSqlObjectActivity));

		public CompositeActivity ScriptWorkflow
		{
			get { return (CompositeActivity)GetValue(ScriptWorkflowProperty); }
			set { SetValue(ScriptWorkflowProperty, value); }
		}

		protected override ActivityExecutionStatus Execute(ActivityExecutionContext context)
		{
			ActivityCondition condition = IgnoreCondition;
			if (condition != null && !condition.Evaluate(this, context)) return ActivityExecutionStatus.Closed;
			// The provider enqueues the object to load under the activity's name.
			NotifyProvider(context, Name);
			return WaitForItem(context);
		}

		/// <summary>Waits until the enqueued object's sources are ready, then puts it in the ScriptWorkflow sequence of the same name.</summary>
		protected override void Process(ActivityExecutionContext context, object item)
		{
			if (!(item is KeyValuePair<string, ITrlSourceAsynchronous>)) return;
			ITrlSourceAsynchronous source = ((KeyValuePair<string, ITrlSourceAsynchronous>)item).Value;
			if (source == null) return;
			if (!source.IsReady)
			{
				using (System.Threading.ManualResetEvent ready = new System.Threading.ManualResetEvent(false))
				{
					EventHandler handler = delegate { ready.Set(); };
					source.SourcesReady += handler;
					try
					{
						if (!source.IsReady) source.StartSourcesPreparation(EventArgs.Empty);
						if (!source.IsReady) ready.WaitOne();
					}
					finally
					{
						source.SourcesReady -= handler;
					}
				}
			}
			CompositeActivity target = ScriptWorkflow == null ? null : ScriptWorkflow.GetActivityByName(Name) as CompositeActivity;
			if (target == null) target = ScriptWorkflow;
			if (target != null)
			{
				lock (target) target.Activities.Add(new SqlObjectScriptActivity(Name, source));
			}
		}
	}

	/// <summary>Holds a loaded SQL object in a script workflow.</summary>
	public class SqlObjectScriptActivity : Activity
	{
		public SqlObjectScriptActivity() { }

		public SqlObjectScriptActivity(string name, object sqlObject) : base(name + "_" + Guid.NewGuid().ToString("N"))
		{
			SqlObject = sqlObject;
		}

		/// <summary>The loaded object.</summary>
		public object SqlObject { get; set; }
	}
}
