/*
 * Adds asynchronous script-source support on top of BaseSqlObject. Source renders the script only
 * once IsReady is true; while it is false, StartSourcesPreparation starts TRL loading with the
 * mask remembered from Initialize, so Initialize must have run first. The ObjectLoadedEventArgs
 * given to StartSourcesPreparation are held until OnLoaded raises SourcesReady with them and then
 * cleared, or dropped at once if IsReady is already true when StartLoadTrls returns. SourcesReady
 * handlers are stored in a per-instance EventHandlerList keyed by a static object, and that list
 * is disposed with the object.
 */
using System;
using System.ComponentModel;
using System.Text;

using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.Doe;
using Quest.Toad.Common;
using Quest.Toad.TrlLoading.Enums;
using Quest.Toad.Exceptions;
using Quest.Toad.Notification;
using Quest.Toad.GlobalizedProperties;

using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Base
{
    public abstract class BaseSqlObjectScripts<TSqlObjectProperties>
        : BaseSqlObject<TSqlObjectProperties>,
        ITrlSourceAsynchronous
        where TSqlObjectProperties : BaseSqlObjectProperties
    {
        #region MEMBERS
        /// <summary>
        /// A shared key object for the handler list; each instance keeps its own list, so handlers
        /// are never shared across instances.
        /// </summary>
        private static readonly object s_SourcesReadyEvent = new object();
        private readonly EventHandlerList _eventHandlerList = new EventHandlerList();

        /// <summary>
        /// Mask returned by the base Initialize and reused by StartSourcesPreparation; null until
        /// Initialize has run.
        /// </summary>
        private Enum _enumMaskToLoadInitial;
        /// <summary>
        /// Args captured by StartSourcesPreparation so that RaiseSourcesReady can pass them on;
        /// null at every other time.
        /// </summary>
        private ObjectLoadedEventArgs _objectLoadedEventArgsTemp;
        #endregion

        #region CONSTRUCTION
        public BaseSqlObjectScripts(
            Type typeLoadingActivity,
            string sLocation,
            EnumActionType actionType,
            IConnection iconnection,
            bool bBackground
            )
            : base(typeLoadingActivity, sLocation, actionType, iconnection, bBackground)
        {
        }

        protected override Enum Initialize(IConnection iconnection, EnumStates enumStatesToLoad, bool bBackground)
        {
            _enumMaskToLoadInitial = base.Initialize(iconnection, enumStatesToLoad, bBackground);

            return _enumMaskToLoadInitial;
        }

        protected override void OnLoaded(Object oSender, System.Windows.RoutedEventArgs routedEventArgs)
        {
            base.OnLoaded(oSender, routedEventArgs);

            // Raised after the base loading handling so subscribers see the loaded state; the
            // captured args are consumed here.
            RaiseSourcesReady();
        }
        #endregion

        #region PROPERTIES
        public string Source
        {
            get
            {
                string sSource = null;

                if (IsReady)
                {
                    // Returns null while IsReady is false instead of starting a load; callers must
                    // use StartSourcesPreparation and wait for SourcesReady.
                    sSource = GetScript((StringBuilder)null, (ScriptOptions)null, (EventArgs)null);
                }

                return sSource;
            }
        }

        /// <summary>
        /// Gives the same text as Source; no separate recreate script is produced.
        /// </summary>
        public string RecreateSource
        {
            get
            {
                return Source;
            }
        }
        #endregion

        #region EVENTS
        public event EventHandler SourcesReady
        {
            add { _eventHandlerList.AddHandler(s_SourcesReadyEvent, value); }
            remove { _eventHandlerList.RemoveHandler(s_SourcesReadyEvent, value); }
        }
        #endregion

        #region ITrlSourceAsynchronous Members
        public void StartSourcesPreparation(EventArgs objectLoadedEventArgs)
        {
            if (!IsReady)
            {
                // Direct cast, so args of another type throw InvalidCastException, and null args
                // throw on the Connection access below.
                _objectLoadedEventArgsTemp = (ObjectLoadedEventArgs)objectLoadedEventArgs;

                // Background loading is requested only when the args ask for asynchronous mode.
                StartLoadTrls(
                    _enumMaskToLoadInitial,
                    _objectLoadedEventArgsTemp.Connection,
                    _objectLoadedEventArgsTemp.LoadingMode == EnumTrlLoadingModes.Asynchronously
                    );

                // Ready here means loading finished within this call, so the args are released
                // now; otherwise they wait for RaiseSourcesReady.
                if (IsReady)
                {
                    _objectLoadedEventArgsTemp = null;
                }
            }
        }
        #endregion

        #region DISPOSE
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_eventHandlerList != null) _eventHandlerList.Dispose();
                _objectLoadedEventArgsTemp = null;
            }

            base.Dispose(disposing);
        }
        #endregion


        #region PRIVATE METHODS
        private void RaiseSourcesReady()
        {
            EventHandler eh = (EventHandler)_eventHandlerList[s_SourcesReadyEvent];
            // Handlers get the captured ObjectLoadedEventArgs, or null if none was captured.
            if (eh != null) eh(this, _objectLoadedEventArgsTemp);
            _objectLoadedEventArgsTemp = null;
        }
        #endregion
    }
}
