using System;
using System.Threading;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;

using Quest.Toad.Common.Activities;

namespace Quest.Toad.SqlServer.Common.Activities
{
    /// <summary>
    /// Base of the plug-in's loading workflows. The caller creates the workflow with the
    /// parameters IgnoreCondition (which loading ids to skip), LoadingMode, and, for the script
    /// workflows, ScriptWorkflow (the container the loaded objects are put in) and
    /// WorkflowCompleted (the event a waiting caller is released by). The workflow holds one loading
    /// activity per loading id, named after it: the caller enqueues each id's work into the queue
    /// of that name, and every activity is bound to the workflow's condition and mode.
    /// </summary>
    public abstract class LoadingWorkflow : SequentialWorkflowActivity
    {
        #region Dependency properties

        public static readonly DependencyProperty IgnoreConditionProperty =
            DependencyProperty.Register("IgnoreCondition", typeof(ActivityCondition), typeof(LoadingWorkflow));

        public static readonly DependencyProperty LoadingModeProperty =
            DependencyProperty.Register("LoadingMode", typeof(object), typeof(LoadingWorkflow));

        public static readonly DependencyProperty ScriptWorkflowProperty =
            DependencyProperty.Register("ScriptWorkflow", typeof(CompositeActivity), typeof(LoadingWorkflow));

        public static readonly DependencyProperty WorkflowCompletedProperty =
            DependencyProperty.Register("WorkflowCompleted", typeof(AutoResetEvent), typeof(LoadingWorkflow));

        #endregion Dependency properties

        #region Constructor

        protected LoadingWorkflow(string name)
            : base(name)
        {
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Decides, for each loading id, whether its activity is skipped.
        /// </summary>
        public ActivityCondition IgnoreCondition
        {
            get { return (ActivityCondition)base.GetValue(IgnoreConditionProperty); }
            set { base.SetValue(IgnoreConditionProperty, value); }
        }

        public object LoadingMode
        {
            get { return base.GetValue(LoadingModeProperty); }
            set { base.SetValue(LoadingModeProperty, value); }
        }

        /// <summary>
        /// The container of the loaded objects; returned among the output parameters.
        /// </summary>
        public CompositeActivity ScriptWorkflow
        {
            get { return (CompositeActivity)base.GetValue(ScriptWorkflowProperty); }
            set { base.SetValue(ScriptWorkflowProperty, value); }
        }

        /// <summary>
        /// Set by the caller that waits for the workflow; returned among the output parameters.
        /// </summary>
        public AutoResetEvent WorkflowCompleted
        {
            get { return (AutoResetEvent)base.GetValue(WorkflowCompletedProperty); }
            set { base.SetValue(WorkflowCompletedProperty, value); }
        }

        #endregion Properties

        #region Protected methods

        /// <summary>
        /// Adds an activity that loads the trl whose location is enqueued under the loading id.
        /// </summary>
        protected void AddTrlLoading(string loadingId)
        {
            LoadTrlDataActivity loadTrlDataActivity = new LoadTrlDataActivity();
            loadTrlDataActivity.Name = loadingId;
            loadTrlDataActivity.SetBinding(LoadTrlDataActivity.IgnoreConditionProperty, new ActivityBind(this.Name, "IgnoreCondition"));
            loadTrlDataActivity.SetBinding(LoadTrlDataActivity.LoadingModeProperty, new ActivityBind(this.Name, "LoadingMode"));
            this.Activities.Add(loadTrlDataActivity);
        }

        /// <summary>
        /// Adds one trl loading activity for each single-bit value of a loading id enumeration;
        /// the zero value (None) and combined values get none.
        /// </summary>
        protected void AddTrlLoadings(Type typeLoadingIds)
        {
            foreach (Enum loadingId in Enum.GetValues(typeLoadingIds))
            {
                long nValue = Convert.ToInt64(loadingId);
                if (nValue != 0 && (nValue & (nValue - 1)) == 0)
                {
                    AddTrlLoading(loadingId.ToString());
                }
            }
        }

        /// <summary>
        /// Adds an activity that waits for the SQL object enqueued under the task id and puts it,
        /// once loaded, in the ScriptWorkflow sequence of the same name.
        /// </summary>
        protected void AddSqlObjectLoading(string taskId)
        {
            LoadSqlObjectActivity loadSqlObjectActivity = new LoadSqlObjectActivity();
            loadSqlObjectActivity.Name = taskId;
            loadSqlObjectActivity.SetBinding(LoadSqlObjectActivity.IgnoreConditionProperty, new ActivityBind(this.Name, "IgnoreCondition"));
            loadSqlObjectActivity.SetBinding(LoadSqlObjectActivity.LoadingModeProperty, new ActivityBind(this.Name, "LoadingMode"));
            loadSqlObjectActivity.SetBinding(LoadSqlObjectActivity.ScriptWorkflowProperty, new ActivityBind(this.Name, "ScriptWorkflow"));
            this.Activities.Add(loadSqlObjectActivity);
        }

        #endregion Protected methods
    }
}
