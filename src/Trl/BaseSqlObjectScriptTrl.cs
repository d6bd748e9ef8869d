/*
 * Loads one SQL Server object's script data through a Windows Workflow runtime and exposes its
 * Source and RecreateSource text. StartLoadObjects asks the derived class for a workflow type and
 * detail mask, builds the workflow parameters and registers this object with the runtime's monitor
 * and data-provider services. It then starts the instance and, for a synchronous background load,
 * waits on a reset event. Runtime events for the instance come back through OnWorkflowCompleted or
 * OnWorkflowTerminated, which unregister, store the loaded object, free the id and raise
 * SourcesReady. The boxed instance id allows one load at a time, and the dispatcher captured at
 * construction decides which thread runs callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Threading;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Threading;

using Quest.Compare.General.SysInterfaces;

using Quest.Toad.SqlServer.Doe;
using Quest.Toad.SqlServer.Doe.Base;

using Quest.Toad.Trl;
using Quest.Toad.TrlLoading;
using Quest.Toad.TrlLoading.Conditions;
using Quest.Toad.TrlLoading.Utils;

using Quest.Toad.Util;
using System.Workflow.Runtime;

using Quest.FastData;
using Quest.Toad.TrlLoading.Interfaces;
using Quest.Toad.TrlLoading.Services;
using Quest.Toad.Common.Activities;
using Quest.Toad.Common.Workflows;
using Quest.Toad.SqlServer.Common.Base;

using Quest.Toad.DatabaseBrowser;



namespace Quest.Toad.SqlServer.Trl
{
   /// <summary>
   /// Generic base that derived classes close over a concrete SQL object and its properties type;
   /// they supply the workflow choice and result extraction, and this class runs the load and its
   /// bookkeeping.
   /// </summary>
   public abstract class BaseSqlObjectScriptTrl<TSqlObject, TSqlObjectProperties> : BaseObjectScriptTrl,
      ITrlSourceAsynchronous, ITrlSource, ITrlUpdatedMonitorService, ITrlLoadingDataProvier
      where TSqlObject : BaseSqlObject<TSqlObjectProperties>
      where TSqlObjectProperties : BaseSqlObjectProperties
   {
      #region Protected Members

      /// <summary>
      /// Maps script options to the workflow type to run and the enum flags naming which details to
      /// load; the flags later feed IgnoreLoadTrlDataCondition and EnqueueLoadingId.
      /// </summary>
      protected abstract
         void GetWorkflowParameters(
            ScriptOptions scriptOptions, 
            out Type typeWorkflow, 
            out Enum enumMaskToLoad);

      /// <summary>
      /// Pulls the loaded object out of a completed workflow's output; called only for this
      /// object's own instance and only while it is not disposed.
      /// </summary>
      protected abstract
         TSqlObject GetSqlObject(WorkflowCompletedEventArgs ePar);

      #endregion Protected Members




      #region Private Members

      /// <summary>
      /// The DependencyObject binds to the dispatcher of the thread that constructs this instance,
      /// so Dispatcher and CheckAccess refer to that thread.
      /// </summary>
      private readonly System.Windows.DependencyObject _doDispatcherHolder = new System.Windows.DependencyObject();

      /// <summary>
      /// Stays null while a load runs; StartLoadObjects clears it and OnWorkflowCompleted fills it.
      /// </summary>
      private TSqlObject _tBaseSqlObject = null;
      /// <summary>
      /// Cached until EndWorkflow or Dispose clears it, so each load after one finishes fetches the
      /// runtime from the manager again.
      /// </summary>
      private WorkflowRuntime _workflowRuntime = null;
      private CompositeActivity _compositeActScriptData = null;
      /// <summary>
      /// Held as a boxed Guid so Interlocked.Exchange can swap it; any value other than Guid.Empty
      /// means a load is in progress.
      /// </summary>
      private object _oWorkflowInstanceId = Guid.Empty;  // interlocked

      /// <summary>
      /// Static key under which SourcesReady handlers are kept in the inherited events list.
      /// </summary>
      private static readonly object s_oSourcesReadyEvent = new object();
      private ScriptOptions _scriptOptions_ITrlSourceAsynchronous = null;
      /// <summary>
      /// Event args from the latest StartSourcesPreparation call; RaiseSourcesReady hands them to
      /// SourcesReady handlers.
      /// </summary>
      private EventArgs _eventArgsAsynchronousCalled = null;
      /// <summary>
      /// Set only while a synchronous background load waits, so OnWorkflowTerminated can wake that
      /// waiter.
      /// </summary>
      private AutoResetEvent _resetEventWorkflow = null;

      #endregion Private Members




      #region Constructor

      public BaseSqlObjectScriptTrl(
         String trlPath,
         Quest.Toad.Db.IConnection iconnection)
         : base(trlPath, iconnection)
      {

      } //end of constructor

      #endregion Constructor




      #region Public Properties

      public Dispatcher Dispatcher
      {
         // Code running on another thread uses this to marshal calls, as TrlUpdated and
         // GetInitialData do.
         get { return _doDispatcherHolder.Dispatcher; }
      }

      public TSqlObject SqlObject
      {
         get { return _tBaseSqlObject; }
         protected set { _tBaseSqlObject = value; }
      }

      protected virtual CompositeActivity ScriptData
      {
         get { return _compositeActScriptData; }
         set { _compositeActScriptData = value; }
      }

      public ScriptOptions ScriptOptions_ITrlSourceAsynchronous
      {
         get { return _scriptOptions_ITrlSourceAsynchronous; }
         set { _scriptOptions_ITrlSourceAsynchronous = value; }
      }

      /// <summary>
      /// Start asynchronous process that call LoadObjects client method.
      /// </summary>
      public override void StartLoadObjects(bool bProcessAsynchronous, ScriptOptions scriptOptions, bool bTrlBackgroundProcess)
      {
         // Without options, the DOE default options for the connection are used.
         if (scriptOptions == null)
         {
            scriptOptions = ScriptOptions.GetScriptOptionsForDOE(Connection);
         }

         Type typeWorkflow;
         Enum enumMaskToLoad;

         this.GetWorkflowParameters(scriptOptions, out typeWorkflow, out enumMaskToLoad);

         this.ScriptOptions_ITrlSourceAsynchronous = scriptOptions;
         // No extra workflow properties are passed here; the derived class adds its own in
         // OnBeforeWorkflowInitialize and OnWorkflowStarting.
         StartLoadObjects(typeWorkflow, null, enumMaskToLoad, bProcessAsynchronous, bTrlBackgroundProcess);
      } //end of StartLoadObjects(bool, ScriptOptions)

      /// <summary>
      /// Start asynchronous process that call LoadObjects client method.
      /// </summary>
      /// <param name="typeLoadingActivity">A type of the activity that must create a one of sqlserver objects</param>
      /// <param name="dicsoPropertiesValues">Addintional parameters got workflow</param>
      /// <param name="enumMaskToLoad">Object details to load from server</param>
      public void StartLoadObjects(
         Type typeLoadingActivity,
         IDictionary<String, Object> dicsoPropertiesValues,
         Enum enumMaskToLoad,
         bool bProcessAsynchronous,
         bool bTrlBackgroundProcess)
      {
         // One load per instance: the id is cleared only by EndWorkflow, so a second call before
         // completion or termination throws.
         if ((Guid)_oWorkflowInstanceId != Guid.Empty)
         {
            throw new InvalidOperationException("'StartLoadObjects' call is not allowed while previous objects loading does not complete");
         }

         this.SqlObject = null;

         // The caller waits only if it wants a synchronous load and also marks it as background; a
         // synchronous request without the background flag starts the workflow and returns at
         // once.
         bool bProcessSynchronously = !bProcessAsynchronous;

         // Passing false here affects the schedule mode only when no runtime is cached yet.
         WorkflowRuntime workflowRuntime = GetRuntime(Connection, false);

         // Handlers go on the shared runtime and are detached in the completion or termination
         // handler of this object's own instance.
         workflowRuntime.WorkflowCompleted += this.OnWorkflowCompleted;
         workflowRuntime.WorkflowTerminated += this.OnWorkflowTerminated;

         AutoResetEvent resetEventWorkflow = null;
         if (bProcessSynchronously && bTrlBackgroundProcess)
         {
            resetEventWorkflow = new AutoResetEvent(false);
            // Published in the field so OnWorkflowTerminated can release the wait even though the
            // event is not in the workflow's output.
            Interlocked.Exchange(ref _resetEventWorkflow, resetEventWorkflow);
         }

         try
         {
            // Create WF instance and start it in asynchronous mode regardless on scheduler initialization type.
            Dictionary<String, object> dicsoWorkflowProperties = (dicsoPropertiesValues == null) ?
               new Dictionary<String, object>(1) :
               new Dictionary<String, object>(dicsoPropertiesValues);

            // The workflow receives the event as a property and returns it in its output, where
            // OnWorkflowCompleted finds and sets it.
            if (resetEventWorkflow != null)
               dicsoWorkflowProperties.Add(TrlLoadingWaiter.WorkflowCompletedProperty.Name, resetEventWorkflow);

            dicsoWorkflowProperties.Add(LoadSqlObjectActivity.IgnoreConditionProperty.Name, new IgnoreLoadTrlDataCondition(enumMaskToLoad));
            // The loading mode is the inverse of the background flag, so a background load
            // requests the non-foreground mode.
            dicsoWorkflowProperties.Add(LoadSqlObjectActivity.LoadingModeProperty.Name, WorkflowRuntimeManager.RuntimeManager.DefineTrlLoadingMode(!bTrlBackgroundProcess));

            this.OnBeforeWorkflowInitialize(workflowRuntime, dicsoWorkflowProperties);
            WorkflowInstance workflowInstance = workflowRuntime.CreateWorkflow(typeLoadingActivity, dicsoWorkflowProperties);

            BaseTrlUpdatedMonitorManager trlUpdatedMonitorManager = workflowRuntime.GetService<BaseTrlUpdatedMonitorManager>();
            trlUpdatedMonitorManager.Add(workflowInstance.InstanceId, this);

            // The id is set before Start so that completion events arriving on the runtime's
            // threads match this instance.
            Interlocked.Exchange(ref _oWorkflowInstanceId, workflowInstance.InstanceId);

            // Allows derived to finish workflow prepation before its start.
            this.WorkflowStarting(workflowInstance, workflowRuntime, dicsoWorkflowProperties);

            // Start returns at once; completion comes later as a runtime event, possibly on
            // another thread.
            workflowInstance.Start();

            this.OnWorkflowStarted(workflowInstance, workflowRuntime, enumMaskToLoad);

            if (resetEventWorkflow != null)
            {
               // Blocks up to 240 seconds until the completion or termination handler sets the
               // event; either handler sets it only after EndWorkflow has cleared the id.
               WorkflowRuntimeManager.RuntimeManager.WaitOneResetEvent(resetEventWorkflow, TimeSpan.FromSeconds(240), workflowInstance);
            }
         }
         finally
         {
            // Closing the event while a runtime thread might still set it is why
            // OnWorkflowTerminated catches ObjectDisposedException.
            if (resetEventWorkflow != null)
            {
               Interlocked.Exchange(ref _resetEventWorkflow, null);
               resetEventWorkflow.Close();
               resetEventWorkflow = null;
            }
         }
      } //end of StartLoadObjects(Type)

      public WorkflowRuntime GetRuntime(Db.IConnection iconnection, bool bSynchronously)
      {
         if (_workflowRuntime == null)
         {
            // The schedule mode is set only before the first fetch; later calls return the cached
            // runtime and ignore bSynchronously.
            WorkflowRuntimeManager.RuntimeManager.DefineScheduleServiceMode(bSynchronously);
            Interlocked.Exchange(ref _workflowRuntime, WorkflowRuntimeManager.RuntimeManager.GetRuntime(iconnection));
         }
         return _workflowRuntime;
      }



      public bool CheckAccess()
      {
         // True only on the thread that created this instance.
         return this._doDispatcherHolder.CheckAccess();
      }

      #endregion Public Properties




      #region "BaseObjectScriptTrl" Overrides

      protected override bool InitDoeObject(ScriptOptions scriptOptions, bool bBackgroundIfCan)
      {
         bool bInitResult = base.InitDoeObject(scriptOptions, bBackgroundIfCan);

         if (bInitResult)
         {
            // Loads when nothing is ready or when the derived class says the options require fresh
            // data; otherwise current data is kept.
            if( !this.IsReady || ( this.IsReady && this.IsNeedToReloadData( scriptOptions ) ))
            {
               // Goes through StartSourcesPreparation so the options travel as the event args Tag
               // and come back to SourcesReady handlers.
               this.StartSourcesPreparation(new EventArgsAdv(scriptOptions));
            }

            // The load is asynchronous, so this is usually false right after a fresh start and
            // becomes true only after completion.
            bInitResult = this.IsReady;
         }

         return bInitResult;
      } //end of InitDoeObject(ScriptOptions)

      #endregion




      #region Protected Methods

      protected virtual void OnBeforeWorkflowInitialize(WorkflowRuntime workflowRuntime, Dictionary<String, object> dicsoPropertiesValues)
      {
         // An empty workflow named after the concrete type; loading activities fill it, and
         // OnWorkflowCompleted reads it back from the output into ScriptData.
         SequentialWorkflowActivity scriptWorkflow = new SequentialWorkflowActivity(this.GetType().Name);
         dicsoPropertiesValues.Add(LoadSqlObjectActivity.ScriptWorkflowProperty.Name, scriptWorkflow);
      } //end of OnBeforeWorkflowInitialize(WorkflowRuntime, Dictionary<Stringobject>)

      protected virtual void OnWorkflowStarting(WorkflowInstance workflowInstance, WorkflowRuntime workflowRuntime, Dictionary<String, object> dicsoPropertiesValues)
      {
      }

      protected virtual void OnWorkflowStarted(WorkflowInstance workflowInstance, WorkflowRuntime workflowRuntime, Enum enumMaskToLoad)
      {
      } //end of OnWorkflowStarted

      /// <summary>
      /// Derived classes return seed data for the given enum name; the base returns null.
      /// </summary>
      protected virtual IList GetInitialData(WorkflowInstance workflowInstance, String sEnumValueName, IDictionary idicUserData)
      {
         return null;
      }

      protected virtual
         void LoadTrl(Enum enumTrls, BaseSqlTrl baseSqlTrl)
      {

      } //end of LoadTrl

      /// <summary>
      /// Returning null leaves that enum value out of EnqueueLoadingId.
      /// </summary>
      protected virtual String GetTrlLocation(String sBaseLocation, Enum enumTrls)
      {
         return null;
      } //end of GetTrlLocation

      protected virtual void OnWorkflowCompleted(WorkflowCompletedEventArgs ePar)
      {

      } //end of OnWorkflowCompleted

      /// <summary>
      /// Base never requests a reload, so once ready the data is kept until the derived class says
      /// otherwise.
      /// </summary>
      protected virtual bool IsNeedToReloadData( ScriptOptions scriptOptions )
      {
         return false;
      }

      protected WorkflowRuntime GetRuntimeCurrent()
      {
         return _workflowRuntime;
      } //end of GetRuntimeCurrent

      /// <summary>
      /// Posts the source to the workflow queue named by the object type name; nothing is queued
      /// for a null source.
      /// </summary>
      protected void EnqueueLoadingId(WorkflowInstance workflowInstance, String sSqlObjectTypeName, ITrlSourceAsynchronous itrlSourceAsynchronous)
      {
         if (itrlSourceAsynchronous != null)
            workflowInstance.EnqueueItem(
               sSqlObjectTypeName,
               new KeyValuePair<String, ITrlSourceAsynchronous>(sSqlObjectTypeName, itrlSourceAsynchronous),
               null,
               null
               );
      } //end of EnqueueLoadingId

      protected void EnqueueLoadingId(WorkflowInstance workflowInstance, Enum enumMaskToLoad, Db.IConnection iconnection)
      {
         Type typeEnum = enumMaskToLoad.GetType();
         // The enum value is read as an int bit set; the BitVector32 indexer used below is true
         // when every bit of the given mask is set.
         BitVector32 bv32Params = new BitVector32((int) (object) enumMaskToLoad);
         Array arrayTrlTypeValues = Enum.GetValues(typeEnum);
         foreach (Enum enumTrlTypeValue in arrayTrlTypeValues)
         {
            // With a mask of 5, values 1 and 4 pass and 2 fails; a value of 0 passes for any mask.
            if (bv32Params[(int) (object) enumTrlTypeValue] == true)
            {
               string sTrlLocation = this.GetTrlLocation(BaseTrl.Location, enumTrlTypeValue);
               if (sTrlLocation != null)
               {
                  // Each selected flag goes to its own queue named by the enum text, carrying the
                  // value with its location.
                  workflowInstance.EnqueueItem(
                     enumTrlTypeValue.ToString(),
                     new KeyValuePair<Enum, String>(enumTrlTypeValue, sTrlLocation),
                     null,
                     null
                  );
            } //end of if
         }
      }
   } //end of EnqueueLoadingId

      #endregion Protected Methods




      #region Private Methods

      private void WorkflowStarting(WorkflowInstance workflowInstance, WorkflowRuntime workflowRuntime, Dictionary<String, object> dicsoPropertiesValues)
      {
         // The data-provider manager is shared on the runtime's exchange service and created on
         // first use; EndWorkflow removes it again when its last entry is removed.
         ExternalDataExchangeService edes = workflowRuntime.GetService<ExternalDataExchangeService>();
         BaseTrlLoadingDataProviderManager _trlLoadingDataProviderManager = (BaseTrlLoadingDataProviderManager)edes.GetService(typeof(BaseTrlLoadingDataProviderManager));
         if (_trlLoadingDataProviderManager == null)
         {
            _trlLoadingDataProviderManager = new TrlLoadingDataProviderManager();
            edes.AddService(_trlLoadingDataProviderManager);
         }
         // Registers this object against the instance id so workflow activities can call back for
         // data, such as GetInitialData.
         _trlLoadingDataProviderManager.Add(workflowInstance.InstanceId, this);

         // Runs after registration so derived code can rely on the provider being in place.
         this.OnWorkflowStarting(workflowInstance, workflowRuntime, dicsoPropertiesValues);
      } //end of WorkflowStarting

      private void OnWorkflowCompleted(Object sender, WorkflowCompletedEventArgs ePar)
      {
         // The runtime is shared, so events from other objects' workflows arrive here as well and
         // are ignored. Both handlers are detached once this instance finishes.
         if (_oWorkflowInstanceId.Equals(ePar.WorkflowInstance.InstanceId))
         {
            WorkflowRuntime runtime = ePar.WorkflowInstance.WorkflowRuntime;
            runtime.WorkflowCompleted -= this.OnWorkflowCompleted;
            runtime.WorkflowTerminated -= this.OnWorkflowTerminated;

            try
            {
               // If derived called Dispose before completion, it mustn't be changed
               if (false == this.IsDisposed)
               {
                  this.ScriptData = (CompositeActivity) ePar.OutputParameters[LoadSqlObjectActivity.ScriptWorkflowProperty.Name];
                  this.SqlObject = this.GetSqlObject(ePar);
               }

               this.OnWorkflowCompleted(ePar);
            }
            finally
            {
               // EndWorkflow runs before the waiter is released, so a synchronous caller finds the
               // id cleared and SqlObject already set.
               this.EndWorkflow(runtime, ePar.WorkflowInstance.InstanceId);

               // Only synchronous background loads put the event into the workflow properties, so
               // it is absent otherwise.
               if (ePar.OutputParameters.ContainsKey(TrlLoadingWaiter.WorkflowCompletedProperty.Name) == true)
               {
                  AutoResetEvent resetEventWorkflow = (AutoResetEvent)ePar.OutputParameters[TrlLoadingWaiter.WorkflowCompletedProperty.Name];
                  if (resetEventWorkflow != null)
                  {
                     resetEventWorkflow.Set();
                  }
               }
            }

            // Update and SourcesReady run after the wait is released and after the id is cleared,
            // so handlers may start another load.
            if (false == this.IsDisposed)
            {
               this.Update();

               // Event marks that work was done asynchronously
               this.RaiseSourcesReady();
            }
         }
      } //end of OnWorkflowCompleted

      private void OnWorkflowTerminated(Object sender, WorkflowTerminatedEventArgs ePar)
      {
         if (_oWorkflowInstanceId.Equals(ePar.WorkflowInstance.InstanceId))
         {
            WorkflowRuntime runtime = ePar.WorkflowInstance.WorkflowRuntime;
            runtime.WorkflowCompleted -= this.OnWorkflowCompleted;
            runtime.WorkflowTerminated -= this.OnWorkflowTerminated;
            this.EndWorkflow(runtime, ePar.WorkflowInstance.InstanceId);

            // The exception is traced on the runtime's thread, not rethrown. The id is cleared
            // first so that a later load is not blocked, then a waiting caller of
            // StartLoadObjects is released.
            System.Diagnostics.Trace.WriteLine(ePar.Exception);
            // Taking the field with Exchange ensures the event is set at most once from here and
            // never after the starter has cleared it.
            AutoResetEvent resetEventWorkflow = Interlocked.Exchange(ref _resetEventWorkflow, null);
            if (resetEventWorkflow != null)
            {
               try
               {
                  resetEventWorkflow.Set();
               }
               catch (ObjectDisposedException)
               {
               }
            }
         }
      } //end of OnWorkflowTerminated

      // Removes the load's data provider and monitor entries and clears its id, so that another
      // load can start.
      private void EndWorkflow(WorkflowRuntime runtime, Guid instanceId)
      {
         ExternalDataExchangeService edes = runtime.GetService<ExternalDataExchangeService>();
         if (edes != null)
         {
            BaseTrlLoadingDataProviderManager _trlLoadingDataProviderManager = (BaseTrlLoadingDataProviderManager)edes.GetService(typeof(BaseTrlLoadingDataProviderManager));
            if (_trlLoadingDataProviderManager != null)
            {
               _trlLoadingDataProviderManager.Remove(instanceId);
               // The shared manager leaves the exchange service once no instance uses it.
               if (_trlLoadingDataProviderManager.Count <= 0)
               {
                  edes.RemoveService(_trlLoadingDataProviderManager);
               }
            }
         }

         Interlocked.Exchange(ref _oWorkflowInstanceId, Guid.Empty);
         // Dropping the runtime makes the next GetRuntime call fetch a runtime from the manager
         // again.
         Interlocked.Exchange(ref _workflowRuntime, null);

         BaseTrlUpdatedMonitorManager trlUpdatedMonitorManager = runtime.GetService<BaseTrlUpdatedMonitorManager>();
         trlUpdatedMonitorManager.Remove(instanceId);
      }

      private void RaiseSourcesReady()
      {
         // Handlers are looked up by the static key in the inherited events list; the call is
         // skipped when none are attached.
         EventHandler theDelegate = (EventHandler)events[BaseSqlObjectScriptTrl<TSqlObject, TSqlObjectProperties>.s_oSourcesReadyEvent];
         if (theDelegate != null)
         {
            // Handlers receive the args passed to StartSourcesPreparation, or null when the load
            // started another way.
            theDelegate(this, this._eventArgsAsynchronousCalled);
         }
      } //end of RaiseSourcesReady

      /// <summary>
      /// Called by the update monitor when a loaded data set changes; it reruns itself on the
      /// owner's dispatcher thread with a blocking Invoke, so LoadTrl always runs on that thread.
      /// </summary>
      public void TrlUpdated( ITrlUpdate itrlUpdate, Enum enumValue, FastTable fastTable )
      {
         if( false == this.IsDisposed )
         {
            if (this.CheckAccess() == false)
            {
               this.Dispatcher.Invoke(new Action<ITrlUpdate, Enum, FastTable>(this.TrlUpdated), new Object[] { itrlUpdate, enumValue, fastTable });
               return;
            }

            // The update is assumed to be a BaseSqlTrl; another type throws InvalidCastException.
            this.OnTrl_Updated((BaseSqlTrl) itrlUpdate, enumValue, fastTable);
         }
      } //end of TrlUpdated

      private void OnTrl_Updated( BaseSqlTrl baseSqlTrl, Enum enumValue, FastTable fastTable )
      {
         this.LoadTrl( enumValue, baseSqlTrl );
      } //end of OnTrl_Updated

      /// <summary>
      /// Called by workflow activities through the data-provider registration; it finds the current
      /// workflow instance and gets the derived class's data on the owner's dispatcher thread.
      /// </summary>
      public IList GetInitialData(String sEnumValueName, IDictionary idicUserData)
      {
         IList ilist = null;

         if (false == this.IsDisposed || String.IsNullOrEmpty(sEnumValueName))
         {
            // Uses the runtime cached for the active load; after EndWorkflow this is null.
            WorkflowInstance workflowInstance = BaseSqlObject<TSqlObjectProperties>.GetCurrentWorkflowInstance(this.GetRuntimeCurrent());

            ilist = (this.CheckAccess() == true) ?
               this.GetInitialData(workflowInstance, sEnumValueName, idicUserData) :
               (IList)this.Dispatcher.Invoke(new Func<WorkflowInstance, String, IDictionary, IList>(this.GetInitialData),
                  new Object[] { workflowInstance, sEnumValueName, idicUserData });
      }

         return ilist;
      } //end of GetInitialData

      #endregion Private Methods




      #region Protected Events

      public event EventHandler SourcesReady
      {
         // Handlers live in the inherited events list under the static key shared with
         // RaiseSourcesReady.
         add { this.events.AddHandler(s_oSourcesReadyEvent, value); }
         remove { this.events.RemoveHandler(s_oSourcesReadyEvent, value); }
      } //end of event SourcesReady

      #endregion Protected Events




      #region Public Properties

      public override String Source
      {
         get
         {
            // Reading the property triggers a load when nothing is ready or loading yet. The load
            // is synchronous and waits only off the UI thread, so on the UI thread this getter
            // usually returns null and the text arrives later with SourcesReady.
            if ((this.SqlObject == null || this.SqlObject.IsReady == false) && (Guid)_oWorkflowInstanceId == Guid.Empty)
            {
               this.StartLoadObjects(false, ScriptOptions.GetScriptOptionsForSource(this), Global.InvokeRequired);
            }

            // Text comes from the base class only once the loaded object reports ready.
            return (this.SqlObject != null && this.SqlObject.IsReady == true) ? base.Source : null;
         }
      }

      public override String RecreateSource
      {
         get
         {
            // Same pattern as Source, but with recreate-script options built from the connection
            // alone.
            if ((this.SqlObject == null || this.SqlObject.IsReady == false) && (Guid)_oWorkflowInstanceId == Guid.Empty)
            {
               this.StartLoadObjects(false, ScriptOptions.GetScriptOptionsForRecreateSource(this.Connection), Global.InvokeRequired);
            }

            return (this.SqlObject != null && this.SqlObject.IsReady == true) ? base.RecreateSource : null;
         }
      }

      public Boolean IsReady
      {
         get
         {
            // False while no object is loaded, including while a load is running, since
            // StartLoadObjects clears SqlObject.
            return (this.SqlObject != null) ? this.SqlObject.IsReady : false;
         }
      } //end of IsReady

      #endregion Public Properties




      #region ITrlSourceAsynchronous Members

      public void StartSourcesPreparation(EventArgs eventArgs)
      {
         // Stored before loading so a fast completion on another thread still passes these args to
         // SourcesReady.
         this._eventArgsAsynchronousCalled = eventArgs;
         TrlAsynchronousEventArgs trlAsynchronousEventArgs = this._eventArgsAsynchronousCalled as TrlAsynchronousEventArgs;
         if (trlAsynchronousEventArgs != null)
         {
            // Marks this object as the origin so listeners can tell which source became ready.
            trlAsynchronousEventArgs.OriginalSource = this;
         }

         try
         {
            ScriptOptions scriptOptions = null;
            EventArgsAdv eventArgsAdv = this._eventArgsAsynchronousCalled as EventArgsAdv;
            if (eventArgsAdv != null && eventArgsAdv.Tag != null)
            {
               // The Tag must hold ScriptOptions when set; when it is null, StartLoadObjects
               // builds DOE defaults.
               scriptOptions = (ScriptOptions)eventArgsAdv.Tag;
            }

            if ((this.IsReady == false) || (this.IsReady == true && this.IsNeedToReloadData(scriptOptions) == true))
            {
               // Asynchronous and background: the call returns without waiting and results arrive
               // through SourcesReady.
               this.StartLoadObjects(true, scriptOptions, true);
            }
         }
         catch
         {
            // On failure the stored args are dropped so a later ready event does not report this
            // failed request.
            this._eventArgsAsynchronousCalled = null;
            throw;
         }
      } //end of StartSourcesPreparation

      #endregion




      #region IDisposable Members

      protected override void Dispose(Boolean bDisposing)
      {
         if (bDisposing == true)
         {
            if (this._tBaseSqlObject != null)
            {
               // Disposing the loaded object here makes IsDisposed checks in the workflow handlers
               // skip storing any late result.
               this._tBaseSqlObject.Dispose();
            }

            this._tBaseSqlObject = null;

            if (this._workflowRuntime != null)
            {
               // Only the reference is dropped; the runtime itself is owned by the runtime
               // manager.
               Interlocked.Exchange(ref _workflowRuntime, null);
            }
         }

         base.Dispose(bDisposing);
      }

      #endregion

   } //end of class BaseSqlObjectScriptTrl
} //end of namespace Quest.Toad.SqlServer.Trl
