/*
 * Shows a dialog for choosing the classifier function, with a property grid for the choice and a
 * SQL editor showing the chosen function's definition. Initialize disables the UI and builds
 * SelectClassifierFunctionProperties from the connection on a worker thread. The completion
 * handler then binds the grid and editor and re-enables the UI. Changing the selection refreshes
 * the editor through SelectedFunctionChanged. On apply, GetScript wraps the script from the
 * properties in a detach notification, and NotifySuccess reports either a selection or a detach,
 * depending on whether the function name is the none marker.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Torritix.Common.Attributes;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Trl.ResourceGovernor;
using Quest.Toad.SqlServer.Common.Async;
using Quest.Toad.Doe.Base;
using Quest.Toad.Notification;

namespace Quest.Toad.SqlServer.Doe.ResourceGovernor
{
    /// <summary>
    /// Provides a UI for Select Classifier Function Doe
    /// </summary>
    public partial class SelectClassifierFunctionForm : SqlServerDoeForm
    {
        private SelectClassifierFunctionProperties m_properties;        

        #region Constructors... 
        /// <summary>
        /// Constructor
        /// </summary>
        public SelectClassifierFunctionForm()
        {
            this.InitializeComponent();
            this.ShowSqlPage = true;
            this.AutoCommit = true;	
        }
        #endregion

        #region Protected members...
        /// <summary>
        /// Do not allow call from previous step in VSA,  because it has side effects
        /// </summary>
        protected override bool HandleType(ITrl trl)
        {
            // Steps are never replayed through this dialog, because applying it has side
            // effects.
            return false;
        }

        /// <summary>
        /// Initialize the Doe
        /// </summary>
        protected override void Initialize()
        {
            // No database object is bound; what the form shows comes from the properties loaded
            // below.
            this.DatabaseObject = null;
            this.TextChanged += new EventHandler(SelectClassifierFunctionForm_TextChanged);
            this.DatabaseType = Global.GetString(typeof(SelectClassifierFunctionForm), "Select Classifier Function");
            base.Initialize();
            // The form stays disabled, with a progress bar, until prop_PropertiesInitialized runs.
            // Only the success path there calls EnableUI.
            this.DisableUI();
            this.StartProgressBar(Global.GetString(typeof(SelectClassifierFunctionForm), "Searching..."));
            AsyncWorker<AnotherThreadParameters<object>> worker = new AsyncWorker<AnotherThreadParameters<object>>();
            worker.DoWork += new DoWorkEventHandler(InitProperties);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(prop_PropertiesInitialized);
            // Only the Trl and the action type are handed to the worker; InitProperties reads the
            // connection from that Trl.
            AnotherThreadParameters<object> param = new AnotherThreadParameters<object>();
            param.Trl = Trl;
            param.ActionType = ActionType;
            worker.RunWorkerAsync(param);
        }

        [UsableFromNonMainThread("Called from pool thread")]
        private static void InitProperties(object oWorker, DoWorkEventArgs e)
        {
            // Runs on a pool thread and touches no form state. The properties object it builds
            // becomes e.Result for the completion handler.
            e.Result = new SelectClassifierFunctionProperties(((AnotherThreadParameters<object>)e.Argument).Trl.Connection);
        }

        void prop_PropertiesInitialized(object oWorker, RunWorkerCompletedEventArgs e)
        {           
            // The form may have been closed while the worker ran; in that case the result is
            // dropped.
            if (IsHandleCreated && !IsDisposed)
            {
                try
                {
                    if (e.Error != null)
                        NotificationManager.Exception(this, e.Error);
                    else if (!e.Cancelled)
                    {
                        var properties = ((SelectClassifierFunctionProperties)e.Result);
                        // The properties object was created on the worker thread, so it is moved
                        // to the current synchronization context when it lacks access.
                        if (!properties.CheckAccess()) properties.SwitchToCurrentSyncContext();

                        m_properties = properties;
                        // Subscribed only after loading succeeds, so editor refreshes begin with
                        // the first change of selection.
                        m_properties.SelectedFunctionChanged += new EventHandler(prop_SelectedFunctionChanged);

                        m_PropertyGrid.SelectedObject = m_properties;
                        // The initial definition goes in through SelectedText. A later selection
                        // change replaces the whole text and makes the editor read-only.
                        m_editorControl.SelectedText = m_properties.Definition;
                        this.EnableUI();
                    }
                }
                finally
                {
                    // Whatever the outcome, the progress bar is stopped as long as the form still
                    // exists.
                    this.StopProgressBar();
                }
            }
        }
        #endregion        

        #region Private members...
        private void SelectClassifierFunctionForm_TextChanged(object sender, EventArgs e)
        {
            // Forces the caption back to the localized title whenever anything changes it.
            Text = Global.GetString(typeof(SelectClassifierFunctionForm), "Select Classifier Function");
        }

        private void prop_SelectedFunctionChanged(object sender, EventArgs e)
        {
            m_editorControl.Editor.Text = m_properties.Definition;
            m_editorControl.ReadOnly = true;
        }
        #endregion

        #region SqlServerDoeForm overrides...
        /// <summary>
        /// Generate the script in most cases based on the selected focus in the
        /// object tree
        /// </summary>
        /// <remarks>This is where you create alter or create scripts when the 
        /// forms apply button is called.</remarks>
        public override ScriptInfo GetScript()
        {
            var trl = ResourcePoolStatusTrl.GetResourcePoolStatusTrl(this.Connection);
            var sc = new ScriptInfo();

            // The properties' script is wrapped in a DetachFromParentObject notification tied to
            // the resource pool status Trl for this connection. The returned ScriptInfo carries
            // that single notification.
            var notif = new NotificationInfo(ObjectActivity.DetachFromParentObject, trl);

            var script = m_properties.GetScript();
            notif.Append(script);
            sc.NotificationInfo.Add(notif);

            return sc;
        }

        protected override void NotifySuccess()
        {
            string message = Global.GetString(typeof(SelectClassifierFunctionForm), "Classifier Function has been selected succesfully");

            // A function name equal to the none marker means the classifier was removed, so the
            // detach message is shown instead.
            if (m_properties.FunctionName == ConstStrings.None)
                message = Global.GetString(typeof(SelectClassifierFunctionForm), "Classifier Function has been detached succesfully");

            NotifySuccess(message);
        }
        #endregion
    }
}
