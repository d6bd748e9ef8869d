/*
 * Provides an abstract WPF element base for database objects whose data arrives as TRLs. The TRLs
 * are loaded either by a Windows Workflow Foundation runtime or, when no loading activity type is
 * given, by subscribing directly to each TRL's Updated event. The constructor asks the subclass,
 * through Initialize and DefineTrlsToLoad, which TRL ids to load, and starts loading only when
 * that mask is non-zero and a connection exists. A bit mask of pending ids and the
 * LoadDoneEventRequested flag track an active load. When it finishes, the LoadDone routed event is
 * raised on the dispatcher thread. The workflow instance id, runtime and wait event are shared
 * between the starting call and the runtime's completion and termination handlers, and are swapped
 * with Interlocked.
 */
namespace Quest.Toad.SqlServer.Doe.Base
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Text;
	using System.Threading;
	using System.Windows;
	using System.Workflow.Runtime;
	using Torritix.Common.LiveTime;
	using Quest.Compare.General.SysInterfaces;
	using Quest.FastData;
	using Quest.Toad.Common.Activities;
	using Quest.Toad.Common.Workflows;
	using Quest.Toad.Db;
	using Quest.Toad.SqlServer.Common;
	using Quest.Toad.SqlServer.Common.Attributes;
	using Quest.Toad.SqlServer.Common.Base;
	using Quest.Toad.SqlServer.Common.States;
	using Quest.Toad.SqlServer.Doe.Common.Enums;
	using Quest.Toad.SqlServer.Doe.Utils;
	using Quest.Toad.TrlLoading.Conditions;
	using Quest.Toad.TrlLoading.Interfaces;
	using Quest.Toad.TrlLoading.Utils;
	using Quest.Toad.Trl;





	/// <summary>
	/// Each closed generic type has its own static fields and static constructor, so the routed
	/// event and dependency properties are registered once per TSqlObjectProperties with a distinct
	/// owner type.
	/// </summary>
	public abstract class BaseSqlObject<TSqlObjectProperties> : UIElement, ITrlBased, ITrlUpdatedMonitorService, IDisposableExt
		where TSqlObjectProperties : BaseSqlObjectProperties
	{
		public static readonly RoutedEvent LoadDoneEvent;
		public static readonly DependencyProperty PropertiesTargetProperty;
		public static readonly DependencyProperty PropertiesOriginalProperty;
		public static readonly DependencyProperty DatabaseVersionValProperty;
		public static readonly DependencyProperty ActionTypeProperty;
		public static readonly DependencyProperty BaseLocationProperty;




		/// <summary>
		/// Created with the static Dispose callback, which forwards to the virtual Dispose(bool);
		/// IsDisposed reads its IsDisposing flag.
		/// </summary>
		private readonly IDisposingHelper<BaseSqlObject<TSqlObjectProperties>> _idisposingHelper;
		/// <summary>
		/// Passed to CreateWorkflow as the workflow type; null selects the direct, non-workflow
		/// branch of StartLoadTrls.
		/// </summary>
		private readonly Type _typeLoadingActivity;
		/// <summary>TRL loading workflow runtime.</summary>
		private WorkflowRuntime _workflowRuntime;
		/// <summary>Single currently loading TRLs workflow instance id;
		/// <see cref="System.Guid.Empty" /> if none TRLs loading process is in progress.</summary>
		private object _oWorkflowInstanceId;
		/// <summary>
		/// Set only while a foreground workflow load is waiting, so OnWorkflowTerminated can
		/// release the blocked caller; null at all other times.
		/// </summary>
		private AutoResetEvent _autoResetEvent;
		/// <summary>
		/// Holds the EnumStates flags; the States setter replaces the whole object, so it also
		/// drops Initializing and LoadDoneEventRequested.
		/// </summary>
		private SimpleEnumStates<EnumStates> _simpleEnumStates;
		/// <summary>
		/// Pending-TRL bit mask typed as the subclass's TRL enum. ResetLoadingState in the
		/// constructor fixes that type, and every later set, clear and zero test rebuilds values
		/// from it.
		/// </summary>
		private Enum _enumLoadingState;
		/// <summary>
		/// Set once the direct branch has run; only then does OnTrl_Updated test for completion
		/// itself, while in the workflow branch completion comes from OnWorkflowCompleted.
		/// </summary>
		private bool _bLoadingWOWF;




		#region Constructors

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public BaseSqlObject(Type typeLoadingActivity, string sLocation, EnumActionType actionType, IConnection iconnection, bool bBackground)
		{
			_idisposingHelper = DisposingHelper<BaseSqlObject<TSqlObjectProperties>>.CreateInstance(true, Dispose);
			_oWorkflowInstanceId = Guid.Empty;
			_simpleEnumStates = new SimpleEnumStates<EnumStates>(EnumStates.Initializing);




			_typeLoadingActivity = typeLoadingActivity;
			BaseLocation = sLocation;
			ActionType = actionType;

			// Initialize passes LoadDoneEventRequested as the states argument to DefineTrlsToLoad;
			// the returned value's enum type drives all later loading-state bookkeeping.
			var enumMaskToLoad = Initialize(iconnection, EnumStates.LoadDoneEventRequested, bBackground);
			var typeEnum = enumMaskToLoad.GetType();
			// Must run before StartLoadTrls, because SetLoadingStateOn converts back with
			// _enumLoadingState.GetType() and needs a typed value to exist.
			ResetLoadingState(typeEnum);
			// With a zero mask or a null connection nothing loads; since OnInitializationEnd
			// already cleared Initializing, IsReady is then true straight away.
			if (!ZeroLoadingState().Equals(enumMaskToLoad) && iconnection != null)
			{
				StartLoadTrls(enumMaskToLoad, iconnection, bBackground);
			}
		}


		#endregion



		#region Properties

		public event RoutedEventHandler LoadDone
		{
			add { AddHandler(LoadDoneEvent, value); }
			remove { RemoveHandler(LoadDoneEvent, value); }
		}

		public TSqlObjectProperties PropertiesTarget
		{
			get { return (TSqlObjectProperties)GetValue(PropertiesTargetProperty); }
			set { SetValue(PropertiesTargetProperty, value); }
		}

		public TSqlObjectProperties PropertiesOriginal
		{
			get { return (TSqlObjectProperties)GetValue(PropertiesOriginalProperty); }
			set { SetValue(PropertiesOriginalProperty, value); }
		}

		public DatabaseVersion DatabaseVersionVal
		{
			[DebuggerStepThrough]
			get { return (DatabaseVersion) GetValue(DatabaseVersionValProperty); }
			[DebuggerStepThrough]
			set { SetValue(DatabaseVersionValProperty, value); }
		}

		public EnumActionType ActionType
		{
			[DebuggerStepThrough]
			get { return (EnumActionType)GetValue(ActionTypeProperty); }
			[DebuggerStepThrough]
			set { SetValue(ActionTypeProperty, value); }
		}

		/// <summary>
		/// Assigning replaces all flags at once rather than merging them, so a setter call resets
		/// every state not included in the value.
		/// </summary>
		protected EnumStates States
		{
			get { return _simpleEnumStates.GetStates(); }
			set { _simpleEnumStates = new SimpleEnumStates<EnumStates>(value); }
		}


		#endregion



		#region Methods

		/// <summary>
		/// Forwards with no extra workflow input properties; the overload below copies into a fresh
		/// dictionary either way.
		/// </summary>
		public virtual void StartLoadTrls(Enum enumMaskToLoad, IConnection iconnection, bool bBackground)
		{
			StartLoadTrls(null, enumMaskToLoad, iconnection, bBackground);
		}

		public void StartLoadTrls(Dictionary<string, object> dicsoPropertiesValues, Enum enumMaskToLoad, IConnection iconnection, bool bBackground)
		{
			// iconnection must be non-null here; its Version is read before either loading branch.
			var databaseVersion = iconnection.Version;
			if (DatabaseVersionVal != databaseVersion)
			{
				DatabaseVersionVal = databaseVersion;
			}

			if (_typeLoadingActivity != null)
			{
				// Only one workflow load may be pending per object. LoadDoneEventRequested is
				// cleared when the workflow completes or terminates, or when the last trl arrives
				// in the non-workflow path.
				if (_simpleEnumStates.GetState(EnumStates.LoadDoneEventRequested))
				{
					throw new InvalidOperationException("'StartLoadTrls' call is not allowed while previous TRLs loading does not complete");
				}

				// The BitVector32 indexer ORs the whole mask in, so a mask of 0x5 on an empty
				// state leaves 0x5, marking both ids pending at once.
				SetLoadingStateOn(enumMaskToLoad);
				_simpleEnumStates.SetStateOn(EnumStates.LoadDoneEventRequested);

				var bSynchronously = !bBackground;
				// Returns the cached runtime if one exists; otherwise fetches it from the runtime
				// manager and calls OnRuntimeDefined.
				var workflowRuntime = GetRuntime(iconnection, false);
				// Handlers are added on every call and both are removed again when the instance
				// finishes. The instance-id check in each handler filters out events from other
				// instances.
				workflowRuntime.WorkflowCompleted += OnWorkflowCompleted;
				workflowRuntime.WorkflowTerminated += OnWorkflowTerminated;

				var autoResetEvent = (bSynchronously
					? new AutoResetEvent(false)
					: null);
				// Publishes the wait event so the termination handler, which runs on the runtime's
				// thread, can set it.
				Interlocked.Exchange(ref _autoResetEvent, autoResetEvent);

				try
				{
					// The caller's dictionary is copied, so the entries added below never appear
					// in it.
					var dicsoPropertiesValuesEx = (dicsoPropertiesValues == null
						? new Dictionary<string, object>(1)
						: new Dictionary<string, object>(dicsoPropertiesValues));
					if (autoResetEvent != null)
					{
						// 'WorkflowCompleted' event handler will do 'Set' call
						dicsoPropertiesValuesEx.Add(TrlLoadingWaiter.WorkflowCompletedProperty.Name, autoResetEvent);
					}

					// The ignore condition is built from the subclass's full mask
					// (GetTrlsMaskAll), while the ids actually enqueued come from enumMaskToLoad.
					Enum enumProviderMaskToLoad = FilterTrlsMaskForProvider(DefineTrlsToLoad(EnumStates.GetTrlsMaskAll, iconnection), iconnection);
					dicsoPropertiesValuesEx.Add(LoadTrlDataActivity.IgnoreConditionProperty.Name,
						new IgnoreLoadTrlDataCondition(enumProviderMaskToLoad));

					dicsoPropertiesValuesEx.Add(LoadTrlDataActivity.LoadingModeProperty.Name,
						WorkflowRuntimeManager.RuntimeManager.DefineTrlLoadingMode(bSynchronously));

					var workflowInstance = workflowRuntime.CreateWorkflow(_typeLoadingActivity, dicsoPropertiesValuesEx);
					var baseTrlUpdatedMonitorManager = workflowRuntime.GetService<BaseTrlUpdatedMonitorManager>();
					// Registers this object under the instance id; both workflow end handlers
					// remove it again.
					baseTrlUpdatedMonitorManager.Add(workflowInstance.InstanceId, this);

					// Stored before Start so that completion or termination events for this
					// instance already match the id check in the handlers.
					Interlocked.Exchange(ref _oWorkflowInstanceId, workflowInstance.InstanceId);

					OnWorkflowStarting(workflowInstance, workflowRuntime, dicsoPropertiesValuesEx);

					workflowInstance.Start();

					// Put "trl-loading" activities id-s into new workflow items queue.
					EnqueueLoadingId(workflowInstance, FilterTrlsMaskForProvider(enumMaskToLoad, iconnection), iconnection);

					if (autoResetEvent != null)
					{
						// Blocks the foreground caller for up to 60 seconds, until
						// OnWorkflowCompleted or OnWorkflowTerminated sets the event.
						WorkflowRuntimeManager.RuntimeManager
							.WaitOneResetEvent(autoResetEvent, TimeSpan.FromSeconds(60), workflowInstance);
					}
				}
				finally
				{
					// Runs even when the wait throws; the field is cleared before Close, and the
					// termination handler ignores ObjectDisposedException if it sets the event
					// late.
					if (autoResetEvent != null)
					{
						Interlocked.Exchange(ref _autoResetEvent, null);
						autoResetEvent.Close();
						autoResetEvent = null;
					}
				}
			}
			else
			{
				// Emulate call of 'LoadTrl()' via workflow activity (i.e. 'LoadTrlDataActivity').
				_bLoadingWOWF = true;
				// The (int)(object) unboxing only succeeds for enums whose underlying type is int;
				// any other TRL enum throws InvalidCastException.
				var bitVector32 = new System.Collections.Specialized.BitVector32((int)(object)enumMaskToLoad);
				var typeEnum = enumMaskToLoad.GetType();
				var loadingIds = Enum.GetValues(typeEnum);
				var ilstLoadingIdsToLoad = new List<Enum>(loadingIds.Length);
				// A declared value is selected when all its bits are in the mask: mask 0x3 selects
				// 0x1 and 0x2 (and 0x3 if declared). A zero-valued member also passes, since (data
				// & 0) == 0.
				foreach (Enum loadingId in loadingIds)
				{
					if (bitVector32[(int)(object)loadingId])
					{
						ilstLoadingIdsToLoad.Add(loadingId);
					}
				}

				if (ilstLoadingIdsToLoad.Count > 0)
				{
					var dicTrls = new Dictionary<Enum, BaseSqlTrl>(ilstLoadingIdsToLoad.Count);
					foreach (var loadingIdToLoad in ilstLoadingIdsToLoad)
					{
						var baseSqlTrl = GetTrl(loadingIdToLoad, iconnection);
						// Ids whose GetTrl returns null are skipped and never marked pending, so
						// they cannot hold up completion.
						if (baseSqlTrl == null) continue;
						dicTrls.Add(loadingIdToLoad, baseSqlTrl);

						SetLoadingStateOn(loadingIdToLoad);
					}

					// If no TRL was found, the flag is not set and no LoadDone is raised for this
					// call.
					if (dicTrls.Count > 0)
					{
						// All pending bits were set in the loop above before any callback runs, so
						// a TRL that finishes immediately cannot zero the mask while others are
						// still outstanding.
						_simpleEnumStates.SetStateOn(EnumStates.LoadDoneEventRequested);
						foreach (var kvp in dicTrls)
						{
							kvp.Value.BackgroundProcessing = bBackground;
							var invokeHolder = new InvokeHolder()
							{
								Object = this,
								LoadingId = kvp.Key,
								Trl = kvp.Value,
							};
							invokeHolder.Trl.Updated += invokeHolder.OnTrl_Updated;
							// This call is made right away, whether or not the trl is processed in
							// the background. If its table is already filled, loading finishes
							// synchronously here. Otherwise the Updated subscription above
							// completes it later.
							invokeHolder.OnTrl_Updated(null, EventArgs.Empty);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns null while the TRL is still processing or its table has no columns yet;
		/// InvokeHolder treats null as "not ready" and keeps waiting.
		/// </summary>
		private static FastTable GetFilledFastTable(BaseSqlTrl baseSqlTrl)
		{
			var fastTable = baseSqlTrl.FastTable;
			if (baseSqlTrl.Processing || fastTable.Columns.Count <= 0 || fastTable.Rows.Count < 0)
			{
				fastTable = null;
			}
			return fastTable;
		}

		/// <summary>
		/// The pending bit is cleared in finally, so a throwing LoadTrl still lets the mask reach
		/// zero. The exception then skips the raise below, even though OnCheckTrlLoaded has already
		/// cleared the flag, so that load raises no LoadDone.
		/// </summary>
		private void OnTrl_Updated(BaseSqlTrl baseSqlTrl, Enum enumValue, FastTable fastTable)
		{
			var bOnTrlLoaded = false;
			try
			{
				LoadTrl(enumValue, baseSqlTrl);
			}
			finally
			{
				SetLoadingStateOff(enumValue);
				if (_bLoadingWOWF)
				{
					bOnTrlLoaded = OnCheckTrlLoaded(this, null);
				}
			}
			if (bOnTrlLoaded)
			{
				// The TRL passed as source is discarded: OnLoaded raises fresh args whose source
				// is this object.
				OnUpdated(this, new RoutedEventArgs(LoadDoneEvent, baseSqlTrl));
			}
		}

		/// <summary>
		/// Returns true at most once per load. With ids 0x1 and 0x2 pending, finishing 0x1 leaves
		/// 0x2 and returns false; finishing 0x2 leaves 0, clears the flag and returns true.
		/// </summary>
		private bool OnCheckTrlLoaded(object oSender, EventArgsAdv eventArgsAdvUnused)
		{
			var bResult = false;
			if (ZeroLoadingState().Equals(LoadingState()) && _simpleEnumStates.GetState(EnumStates.LoadDoneEventRequested))
			{
				_simpleEnumStates.SetStateOff(EnumStates.LoadDoneEventRequested);
				bResult = true;
			}
			return bResult;
		}

		#region WorkflowRuntime-related methods

		/// <summary>Occurs when <see cref="WorkflowInstance" /> has
		/// completed its execution and <b>ONLY</b> when WorkflowInstance
		/// has been fully executed and successfully completed.
		/// <para>Never occurs for gracefully unloaded (or terminated) Workflow Instance!
		/// <br />
		/// EventArgs parameter of type <see cref="WorkflowCompletedEventArgs" />
		/// provides all informative event parameters.
		/// </para>
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Initialized <see cref="WorkflowCompletedEventArgs"/>
		/// parameter that contains event saved parameters.</param>
		/// <remarks><note type="inotes">
		/// <para>
		/// Process Workflow-completing activities
		/// when whole Workflow or particular <see cref="WorkflowInstance" />
		/// Completes its execution <b>each single time</b>.
		/// </para>
		/// </note>
		/// </remarks>
		private void OnWorkflowCompleted(Object senderPar, WorkflowCompletedEventArgs ePar)
		{
			// The runtime is shared, so events for other instances reach this handler and are
			// ignored here; _oWorkflowInstanceId always holds a boxed Guid.
			if ((Guid)_oWorkflowInstanceId == ePar.WorkflowInstance.InstanceId)
			{
				var workflowRuntime = ePar.WorkflowInstance.WorkflowRuntime;

				workflowRuntime.WorkflowCompleted -= OnWorkflowCompleted;
				workflowRuntime.WorkflowTerminated -= OnWorkflowTerminated;
				// Cleared before LoadDone is raised, so IsReady is already true inside LoadDone
				// handlers.
				_simpleEnumStates.SetStateOff(EnumStates.LoadDoneEventRequested);

				try
				{
					// A disposed object skips LoadDone, but the subclass hook and the cleanup
					// below still run.
					if (!IsDisposed)
					{
						var iconnection = workflowRuntime.GetService<IConnection>();
						OnUpdated(this, new RoutedEventArgs(LoadDoneEvent, iconnection));
					}

					OnWorkflowCompleted(ePar);
				}
				finally
				{
					Interlocked.Exchange(ref _oWorkflowInstanceId, Guid.Empty);
					// Clearing the cached runtime makes the next GetRuntime fetch it again and
					// call OnRuntimeDefined again.
					Interlocked.Exchange(ref _workflowRuntime, null);
					var baseTrlUpdatedMonitorManager = workflowRuntime.GetService<BaseTrlUpdatedMonitorManager>();
					baseTrlUpdatedMonitorManager.Remove(ePar.WorkflowInstance.InstanceId);

					// If workflow had been started from 'MainWindow' we do not 
					// have to handle ('Set') the 'resetEvent' (see 'StartLoadTrls') 
					// since 'MainWindow' is not in 'WaitOneResetEvent' state.
					if (ePar.OutputParameters.ContainsKey(TrlLoadingWaiter.WorkflowCompletedProperty.Name))
					{
						// The workflow returns the AutoResetEvent it received as an input
						// property, and setting it releases the foreground caller in
						// StartLoadTrls.
						var autoResetEvent = (AutoResetEvent)ePar.OutputParameters[TrlLoadingWaiter.WorkflowCompletedProperty.Name];
						if (autoResetEvent != null)
						{
							autoResetEvent.Set();
						}
					}
				}
			}
		}

		/// <summary>
		/// Performs the same cleanup as completion but raises no LoadDone and calls no subclass
		/// hook; the wait event comes from the field, since a terminated instance has no output
		/// parameters.
		/// </summary>
		private void OnWorkflowTerminated(Object sender, WorkflowTerminatedEventArgs e)
		{
			if ((Guid)_oWorkflowInstanceId == e.WorkflowInstance.InstanceId)
			{
				var workflowRuntime = e.WorkflowInstance.WorkflowRuntime;
				workflowRuntime.WorkflowCompleted -= OnWorkflowCompleted;
				workflowRuntime.WorkflowTerminated -= OnWorkflowTerminated;
				_simpleEnumStates.SetStateOff(EnumStates.LoadDoneEventRequested);
				Interlocked.Exchange(ref _oWorkflowInstanceId, Guid.Empty);
				Interlocked.Exchange(ref _workflowRuntime, null);
				var baseTrlUpdatedMonitorManager = workflowRuntime.GetService<BaseTrlUpdatedMonitorManager>();
				if (baseTrlUpdatedMonitorManager != null)
				{
					baseTrlUpdatedMonitorManager.Remove(e.WorkflowInstance.InstanceId);
				}

				// The terminating exception is traced on the runtime's thread, not rethrown. In
				// the synchronous path the waiting caller is released.
				Trace.WriteLine(e.Exception);
				var autoResetEvent = Interlocked.Exchange(ref _autoResetEvent, null);
				if (autoResetEvent != null)
				{
					try
					{
						autoResetEvent.Set();
					}
					catch (ObjectDisposedException)
					{
					}
				}
			}
		}

		#endregion



		/// <summary>
		/// Overriders calling base get this order: version update, Initializing cleared, then the
		/// mask from DefineTrlsToLoad.
		/// </summary>
		protected virtual Enum Initialize(IConnection iconnection, EnumStates enumStatesToLoad, bool bBackground)
		{
			if (iconnection != null)
			{
				var databaseVersion = iconnection.Version;
				if (DatabaseVersionVal != databaseVersion)
				{
					DatabaseVersionVal = databaseVersion;
				}
			}
			OnInitializationEnd();

			var enumMaskToLoad = DefineTrlsToLoad(enumStatesToLoad, iconnection);
			return enumMaskToLoad;
		}

		/// <summary>
		/// The returned value's enum type must be an int-based flags enum, because all
		/// loading-state bookkeeping unboxes it to int.
		/// </summary>
		protected abstract Enum DefineTrlsToLoad(EnumStates enumInternalStates, IConnection iconnection);

		protected virtual void OnInitializationEnd()
		{
			_simpleEnumStates.SetStateOff(EnumStates.Initializing);
		}

		protected virtual Enum FilterTrlsMaskForProvider(Enum enumTrlsMaskToLoad, IConnection iconnection)
		{
			return enumTrlsMaskToLoad;
		}

		/// <summary>
		/// Returns null by default, so without an override both branches skip every id and nothing
		/// loads.
		/// </summary>
		protected virtual BaseSqlTrl GetTrl(Enum enumTrls, IConnection iconnection)
		{
			return null;
		}

		protected virtual void LoadTrl(Enum enumTrls, BaseSqlTrl baseSqlTrl)
		{
		}

		/// <summary>
		/// Ignores its arguments and raises LoadDone with this object as source; override it to
		/// react to a finished load.
		/// </summary>
		protected virtual void OnLoaded(object oSender, RoutedEventArgs routedEventArgs)
		{
			var routedEventArgsEx = new RoutedEventArgs(LoadDoneEvent, this);
			RaiseEvent(routedEventArgsEx);
		}

		[DoNotUse("Do not override this method because it will be made private one. Override 'OnLoaded' instead.")]
		protected virtual void OnUpdated(object oSender, RoutedEventArgs routedEventArgs)
		{
			if (IsDisposed) return;

			if (CheckAccess())
			{
				OnLoaded(oSender, routedEventArgs);
			}
			else
			{
				Dispatcher.Invoke(new Action<object, RoutedEventArgs>(OnLoaded), oSender, routedEventArgs);
			}
		}

		/// <summary>Notify inheritors about new MS SQL workflow runtime is defined.</summary>
		protected virtual void OnRuntimeDefined(WorkflowRuntime workflowRuntime, WorkflowRuntimeManager.EnumSheduleServices enumSheduleServices)
		{
		}

		protected virtual void OnWorkflowStarting(WorkflowInstance workflowInstance, WorkflowRuntime workflowRuntime, Dictionary<string, object> dicsoPropertiesValues)
		{
		}

		protected virtual void OnWorkflowCompleted(WorkflowCompletedEventArgs ePar)
		{
		}

		/// <summary>
		/// Each selected id gets a queue named by its enum member name, holding the id paired with
		/// its TRL's Location; ids without a TRL are skipped.
		/// </summary>
		protected void EnqueueLoadingId(WorkflowInstance workflowInstance, Enum enumMaskToLoad, IConnection iconnection)
		{
			var typeEnum = enumMaskToLoad.GetType();
			var loadingIds = Enum.GetValues(typeEnum);
			var bitVector32 = new System.Collections.Specialized.BitVector32((int)(object)enumMaskToLoad);
			foreach (Enum loadingId in loadingIds)
			{
				if (bitVector32[(int)(object)loadingId])
				{
					var baseSqlTrl = GetTrl(loadingId, iconnection);
					if (baseSqlTrl == null) continue;
					workflowInstance.EnqueueItem(loadingId.ToString(),
						new KeyValuePair<Enum, string>(loadingId, baseSqlTrl.Location), null, null);
				}
			}
		}

		/// <summary>
		/// True only when every bit of the argument is pending, matching the BitVector32 getter
		/// (data &amp; mask) == mask.
		/// </summary>
		private bool LoadingState(Enum enumLoadingStates)
		{
			var bitVector32 = new System.Collections.Specialized.BitVector32((int)(object)_enumLoadingState);
			var bResult = bitVector32[(int)(object)enumLoadingStates];
			return bResult;
		}

		private Enum LoadingState()
		{
			var bResult = _enumLoadingState;
			return bResult;
		}

		private void SetLoadingStateOn(Enum enumLoadingStates)
		{
			SetLoadingState(enumLoadingStates, true);
		}

		private void SetLoadingStateOff(Enum enumLoadingStates)
		{
			SetLoadingState(enumLoadingStates, false);
		}

		/// <summary>
		/// Example: state 0x3 with 0x1 turned off gives data 0x2, which is converted back to the
		/// state's own enum type.
		/// </summary>
		private void SetLoadingState(Enum enumLoadingStates, bool bStateOn)
		{
			var bitVector32 = new System.Collections.Specialized.BitVector32((int)(object)_enumLoadingState);
			bitVector32[(int)(object)enumLoadingStates] = bStateOn;
			_enumLoadingState = (Enum)Enum.ToObject(_enumLoadingState.GetType(), bitVector32.Data);
		}

		private void ResetLoadingState(Type typeEnum)
		{
			_enumLoadingState = (Enum)Enum.ToObject(typeEnum, 0);
		}

		/// <summary>
		/// Built with the state's own enum type, because Equals on boxed enums of different types
		/// returns false.
		/// </summary>
		private Enum ZeroLoadingState()
		{
			var zeroEnum = (Enum)Enum.ToObject(_enumLoadingState.GetType(), 0);
			return zeroEnum;
		}

		#endregion




		#region ITrlUpdate implementation

		/// <summary>
		/// Ties one TRL subscription to its object and id; once the table is filled it unsubscribes
		/// and clears both references, so it acts at most once.
		/// </summary>
		private class InvokeHolder
		{
			public BaseSqlObject<TSqlObjectProperties> Object { get; set; }

			public Enum LoadingId { get; set; }

			public BaseSqlTrl Trl { get; set; }

			public void OnTrl_Updated(object oUnused, EventArgs eventArgs)
			{
				if (Object != null)
				{
					// While the table is not filled, the subscription stays active and the next
					// Updated event retries.
					var fastTable = GetFilledFastTable(Trl);
					if (fastTable != null)
					{
						try
						{
							Trl.Updated -= OnTrl_Updated;
							if (!Object.IsDisposed)
							{
								Object.OnTrl_Updated(Trl, LoadingId, fastTable);
							}
						}
						finally
						{
							// Nulling Object makes any later invocation a no-op, even one already
							// queued.
							Trl = null;
							Object = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// True only after initialization has ended and no load is pending.
		/// </summary>
		public bool IsReady
		{
			get
			{
				var bIsReady = (!_simpleEnumStates.GetState(EnumStates.Initializing)
					&& !_simpleEnumStates.GetState(EnumStates.LoadDoneEventRequested));
				return bIsReady;
			}
		}

		protected WorkflowRuntime GetRuntimeCurrent()
		{
			return _workflowRuntime;
		}

		/// <summary>
		/// Must run on a workflow thread where WorkflowEnvironment gives the current instance id;
		/// First throws InvalidOperationException when no loaded instance matches.
		/// </summary>
		public static WorkflowInstance GetCurrentWorkflowInstance(WorkflowRuntime workflowRuntime)
		{
			var workflowInstance = workflowRuntime.GetLoadedWorkflows()
				.First(workflowInstancePar => workflowInstancePar.InstanceId == WorkflowEnvironment.WorkflowInstanceId);
			return workflowInstance;
		}

		public WorkflowRuntime GetRuntime(IConnection iconnection, bool bSynchronously)
		{
			if (_workflowRuntime == null)
			{
				var enumSheduleServices = WorkflowRuntimeManager.RuntimeManager.DefineScheduleServiceMode(bSynchronously);
				Interlocked.Exchange(ref _workflowRuntime, WorkflowRuntimeManager.RuntimeManager.GetRuntime(iconnection));
				OnRuntimeDefined(_workflowRuntime, enumSheduleServices);
			}
			return _workflowRuntime;
		}

		/// <summary>
		/// With a null sbScript it builds and returns the script text; with a supplied builder it
		/// appends into it and returns null. Null options fall back to the default options.
		/// </summary>
		public string GetScript(StringBuilder sbScript, ScriptOptions scriptOptions, EventArgs eventArgs)
		{
			var sbAccumulator = sbScript ?? new StringBuilder(ScriptUtils.DefaultObjectScriptLength);

			if (scriptOptions == null)
			{
				scriptOptions = ScriptOptions.GetScriptOptionsForDOE(null);
			}

			GetScript(sbAccumulator, scriptOptions);

			var sScript = (sbScript == null ? sbAccumulator.ToString() : null);
			return sScript;
		}

		public virtual void GetScript(StringBuilder sbScript, ScriptOptions scriptOptions)
		{
		}

		/// <summary>
		/// Copies property values from the given object, except the ignored names, and returns true
		/// in the base class.
		/// </summary>
		public virtual bool AssignFrom(BaseSqlObject<TSqlObjectProperties> baseSqlObject, IList<string> ilstPropertiesToIgnore)
		{
			DoeUtils.CopyProperties(baseSqlObject, this, ilstPropertiesToIgnore);

			return true;
		}

		public string BaseLocation
		{
			[DebuggerStepThrough]
			get { return (string) GetValue(BaseLocationProperty); }
			[DebuggerStepThrough]
			set { SetValue(BaseLocationProperty, value); }
		}

		/// <summary>
		/// Entry point for TRL updates routed by the monitor manager; marshals itself onto the
		/// dispatcher thread, then casts to BaseSqlTrl, throwing InvalidCastException for other
		/// ITrlUpdate types.
		/// </summary>
		public void TrlUpdated(ITrlUpdate itrlUpdate, Enum enumValue, FastTable fastTable)
		{
			if (IsDisposed) return;

			if (!CheckAccess())
			{
				Dispatcher.Invoke(new Action<ITrlUpdate, Enum, FastTable>(TrlUpdated), itrlUpdate, enumValue, fastTable);
			}
			else
			{
				OnTrl_Updated((BaseSqlTrl)itrlUpdate, enumValue, fastTable);
			}
		}

		#endregion




		#region IDisposableExt implementation

		public bool IsDisposed
		{
			get { return _idisposingHelper.IsDisposing; }
		}

		public void Dispose()
		{
			_idisposingHelper.Dispose(this, true);
		}

		/// <summary>
		/// GetTrlsMaskAll (0x8000) sits apart from the stored state bits, and PropertiesMask is an
		/// alias of PropertiesCreated.
		/// </summary>
		[Flags]
		protected enum EnumStates
		{
			None = 0,
			Initializing = 0x0001,
			LoadDoneEventRequested = 0x0002,

			GetTrlsMaskAll = 0x8000,
			Silent = 0x0004,
			PropertiesCreated = 0x0008,
			PropertiesMask = PropertiesCreated,
			WasInitialized = 0x0010,
			FormateeNotified = 0x0020,
			SupportsNewDEProperties = 0x0040,
			OptionCreateNoOwner = 0x0080,
			/// <summary>
			/// The object's properties may be changed by the user (cleared for objects that can
			/// only be created, such as traces).
			/// </summary>
			AllowedToChangeProperties = 0x0100,
		}

		/// <summary>
		/// The single flags of States, as masks of a BitVector32 over it.
		/// </summary>
		protected enum EnumStateFlags
		{
			AllowedToChangeProperties = (int)EnumStates.AllowedToChangeProperties,
		}

		/// <summary>
		/// The helper's callback; it forwards the flag to the virtual overload.
		/// </summary>
		private static void Dispose(BaseSqlObject<TSqlObjectProperties> baseSqlObjectThis, bool bNotFromFinalizer)
		{
			baseSqlObjectThis.Dispose(bNotFromFinalizer);
		}

		/// <summary>
		/// Only drops the runtime reference. Local dependency values are cleared only on the owner
		/// thread; from any other thread they stay set.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Dispose OF managed resources
				if (_workflowRuntime != null)
				{
					Interlocked.Exchange(ref _workflowRuntime, null);
				}

				if (CheckAccess()) // check whether call was from an owning dispatcher(UI) thread
				{
					var localValueEnumerator = GetLocalValueEnumerator();
					while (localValueEnumerator.MoveNext())
					{
						var dependencyProperty = localValueEnumerator.Current.Property;
						if (!dependencyProperty.ReadOnly)
						{
							this.ClearValue(dependencyProperty);
						}
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Defaults: DatabaseVersionVal starts at the minimum version for the SS2005 platform
		/// value, ActionType at Create, and the other properties at null.
		/// </summary>
		static BaseSqlObject()
		{
			LoadDoneEvent = EventManager.RegisterRoutedEvent(
				"LoadDone", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
				typeof(BaseSqlObject<TSqlObjectProperties>));

			PropertiesTargetProperty =
				DependencyProperty.Register("PropertiesTarget", typeof(TSqlObjectProperties), typeof(BaseSqlObject<TSqlObjectProperties>), new UIPropertyMetadata(null));

			PropertiesOriginalProperty =
				DependencyProperty.Register("PropertiesOriginal", typeof(TSqlObjectProperties), typeof(BaseSqlObject<TSqlObjectProperties>), new UIPropertyMetadata(null));

			DatabaseVersionValProperty =
				DependencyProperty.Register("DatabaseVersionVal", typeof(DatabaseVersion),
					typeof(BaseSqlObject<TSqlObjectProperties>), new UIPropertyMetadata(SqlServer.Common.Utils.MinDatabaseVersion(SSSqlPlatforms.EnumSSSqlPlatforms.SS2005)));

			ActionTypeProperty =
				DependencyProperty.Register("ActionType", typeof(EnumActionType),
					typeof(BaseSqlObject<TSqlObjectProperties>), new UIPropertyMetadata(EnumActionType.Create));

			BaseLocationProperty =
				DependencyProperty.Register("BaseLocation", typeof(string), typeof(BaseSqlObject<TSqlObjectProperties>), new UIPropertyMetadata(null));
		}
	}
}
