/*
 * Loads a table's definition by running a workflow that fetches a set of Trl objects, then feeds
 * them into a TableProperties instance that produces the script. DefineTrlsToLoad picks the
 * EnumTrls mask from the object's states, FilterTrlsMaskForProvider trims it for the connection,
 * GetTrl builds each Trl and LoadTrl receives it once it is loaded. Properties, columns and
 * extended properties go straight to PropertiesTarget. Constraint and index Trls are parked in
 * temporary fields until GetInitialData, called back by name from the workflow, decides which
 * follow-up loads to enqueue and, for TableIndexes, hands them all over together. Workflow start
 * and completion register and unregister this object with the runtime's data-provider manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Windows;
using System.Workflow.Activities;
using System.Workflow.Runtime;
using Quest.Toad.Cache;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Common.Base;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Tables.Activities;
using Quest.Toad.SqlServer.Doe.Utils.Interfaces;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.Trl;
using Quest.Toad.TrlLoading.Interfaces;
using Quest.Toad.TrlLoading.Services;

namespace Quest.Toad.SqlServer.Doe.Tables
{
    public sealed class TableSqlObject
        :BaseSqlObjectScripts<TableProperties>, IToadObjectTyped, ITrlLoadingDataProvier
    {
        /// <summary>
        /// Each member is a single bit, so masks can be combined; GetTrl and LoadTrl match only
        /// single members, while EnqueueLoadingId is also given two-bit combinations.
        /// </summary>
        [Flags]
        public enum EnumTrls
        {
            None = 0x00000000,

            TableProperties= 0x00000001,
            TableColumns= 0x00000002,
            TableConstraints= 0x00000004,
            TableIndexes= 0x00000008,
            TablePKAndUKsProperties= 0x00000010,
            TablePKAndUKsColumns= 0x00000020,
            TableChecksProperties= 0x00000040,
            TableFKsProperties= 0x00000100,
            TableFKsColumns= 0x00000200,
            ExtendedProperties          = 0x00000400,
        }

        #region Private fields

        /// <summary>
        /// Temporary holders for loaded Trls that are consumed together later; ClearTemporaryTrls
        /// nulls them all after the hand-off, on workflow completion and on dispose.
        /// </summary>
        private TablePropertiesTrl _tablePropertiesTrlTemp;
        private TableIndexesTrl _tableIndexesTrlTemp;
        private TableConstraintsListTrl _tableConstraintsListTrlTemp;
        private PKUniqConstraintOptionsTrl _pkUniqConstraintOptionsTrlTemp;
        private PKUniqConstraintColumnsTrl _pkUniqConstraintColumnsTrlTemp;
        private TableCheckConstraintsTrl _tableConstraintCheckInfoTrlTemp;
        private TableForeignConstraintOptionsTrl _foreignConstraintOptionsTrlTemp;
        private TableForeignConstraintColumnsTrl _tableForeignConstraintColumnsTrlTemp;

        #endregion

        #region Constructor

        /// <summary>
        /// Delegates with no connection and background loading on.
        /// </summary>
        public TableSqlObject(string sLocation, EnumActionType actionType)
            : this(sLocation, actionType, null, true)
        {
        }

        public TableSqlObject(string sLocation, EnumActionType actionType, IConnection iconnection, bool bBackground)
            : base(typeof(TableLoadActivity), sLocation, actionType, iconnection, bBackground)
        {
        }

        #endregion

        #region DependencyProperties

        /// <summary>
        /// Stored as a dependency property on this object; Initialize adds DoNotLoadData to it
        /// before InitializeProperties reads it.
        /// </summary>
        public static DependencyProperty TableInitialOptionsProperty =
            DependencyProperty.Register("TableInitialOptions", typeof(TableProperties.EnumInitialOptions), typeof(TableSqlObject));

        private TableProperties.EnumInitialOptions TableInitialOptions
        {
            get
            {
                return (TableProperties.EnumInitialOptions)GetValue(TableInitialOptionsProperty);
            }
            set
            {
                SetValue(TableInitialOptionsProperty, value);
            }
        }

        #endregion

        #region IToadObject implementation

        public ToadObjectType ObjectType
        {
            get { return ToadObjectType.Table; }
        }

        #endregion

        #region Protected methods/events

        /// <summary>
        /// Maps object states to the Trls to fetch. None yields an empty mask. With
        /// OptionCreateNoOwner set, only properties, columns, the constraint list and extended
        /// properties are requested: 0x1|0x2|0x4|0x400 = 0x407. Otherwise all ten flags are
        /// requested, 0x77F, adding the index, PK/UK, check and FK Trls.
        /// </summary>
        protected override Enum DefineTrlsToLoad(EnumStates enumStates, IConnection iconnection)
        {
            EnumTrls enumTrlsMaskActual = EnumTrls.None;

            if (enumStates != EnumStates.None)
            {
                BitVector32 bitVector32Current = new BitVector32((Int32)enumStates);

                if (bitVector32Current[(Int32)EnumStates.OptionCreateNoOwner] == true)
                {
                    enumTrlsMaskActual |=
                        EnumTrls.TableProperties |
                        EnumTrls.TableColumns |
                        EnumTrls.TableConstraints |
                        EnumTrls.ExtendedProperties;
                }
                else
                {
                    enumTrlsMaskActual |=
                        EnumTrls.TableProperties |
                        EnumTrls.TableColumns |
                        EnumTrls.TableConstraints |
                        EnumTrls.TableIndexes |
                        EnumTrls.TablePKAndUKsProperties |
                        EnumTrls.TablePKAndUKsColumns |
                        EnumTrls.TableChecksProperties |
                        EnumTrls.TableFKsProperties |
                        EnumTrls.TableFKsColumns |
                        EnumTrls.ExtendedProperties;
                }
            }

            return enumTrlsMaskActual;
        }

        public override void StartLoadTrls(Enum enumTrlsMaskToLoad, IConnection iconnection, bool bBackground)
        {
            // When called off the object's dispatcher thread, the same call is re-run
            // synchronously there and this one stops, so the rest runs on that thread.
            if (!CheckAccess())
            {
                Dispatcher.Invoke((Action<Enum, IConnection, bool>)StartLoadTrls, enumTrlsMaskToLoad, iconnection, bBackground);
                return;
            }

            //create properties object:
            if (PropertiesTarget == null)
            {
                // Initialize creates the properties object only when it has a connection or the
                // action is Create; this covers the remaining case before base loading starts.
                InitializeProperties(iconnection);
            }

            base.StartLoadTrls(enumTrlsMaskToLoad, iconnection, bBackground);
        }

        protected override Enum Initialize(IConnection iconnection, EnumStates enumStatesToLoad, bool bBackground)
        {
            // The base result is returned unchanged; the extra work here only prepares the
            // properties object.
            Enum enumTrlsMaskToLoad = base.Initialize(iconnection, enumStatesToLoad, bBackground);

            // This must come before InitializeProperties, which passes TableInitialOptions into
            // the new TableProperties; the bit stays set on later calls because it is only ORed
            // in.
            TableInitialOptions |= TableProperties.EnumInitialOptions.DoNotLoadData;

            if (iconnection != null || ActionType == EnumActionType.Create)
            {
                InitializeProperties(iconnection);
            }

            return enumTrlsMaskToLoad;
        }
        protected override void OnInitializationEnd()
        {
        }

        protected override Enum FilterTrlsMaskForProvider(Enum enumTrlsMaskToLoad, IConnection iconnection)
        {
            // The cast requires enumTrlsMaskToLoad to hold an EnumTrls value.
            BitVector32 bitVector32Current = new BitVector32((int)(EnumTrls)enumTrlsMaskToLoad);
            // Azure connections drop ExtendedProperties from the mask, so 0x77F becomes 0x37F;
            // other connections get the mask back as given.
            if (Quest.Toad.SqlServer.Common.Utils.IsAzure(iconnection) && bitVector32Current[(int)EnumTrls.ExtendedProperties])
            {
                bitVector32Current[(int)EnumTrls.ExtendedProperties] = false;
                enumTrlsMaskToLoad = (EnumTrls)bitVector32Current.Data;
            }

            return enumTrlsMaskToLoad;
        }

        private void InitializeProperties(IConnection iconnection)
        {
            // Replaces any existing PropertiesTarget with a new one built for this location,
            // connection, action and initial options.
            PropertiesTarget = new TableProperties(BaseLocation, iconnection, ActionType, TableInitialOptions);
            BitVector32 bitVector32States = new BitVector32((int)States);
            // Clears only the PropertiesCreated bit of States and leaves every other state bit as
            // it was.
            bitVector32States[(int)EnumStates.PropertiesCreated] = false;
            States = (EnumStates)bitVector32States.Data;
        }

        protected override BaseSqlTrl GetTrl(Enum enumTrls, IConnection iconnection)
        {
            BaseSqlTrl baseSqlTrl = null;

            // After dispose, no Trl is created and null is returned. The same happens for any
            // value that is not one of the ten single flags, such as a combined mask.
            if (IsDisposed) return baseSqlTrl;

            switch ((EnumTrls)enumTrls)
            {
                case EnumTrls.TableProperties:
                    // Each Trl's locator is the table's BaseLocation plus a fixed suffix, so a
                    // location L gives L/PROPERTIES here.
                    baseSqlTrl = new TablePropertiesTrl(BaseLocation + "/" + "PROPERTIES", iconnection);
                    break;
                case EnumTrls.TableColumns:
                    baseSqlTrl = new TableColumnTrl(BaseLocation + "/" + "COLUMNS", iconnection);
                    break;
                case EnumTrls.TableConstraints:
                    baseSqlTrl = new TableConstraintsListTrl(BaseLocation + "/" + "TABLE-CONSTRAINT", iconnection);
                    break;
                case EnumTrls.TableIndexes:
                    baseSqlTrl = new TableIndexesTrl(BaseLocation + "/" + "INDEXES", iconnection);
                    break;
                case EnumTrls.TablePKAndUKsProperties:
                    baseSqlTrl = new PKUniqConstraintOptionsTrl(BaseLocation + "/" + "TABLE-CONSTRAINT-PK-OPTIONS", iconnection);
                    break;
                case EnumTrls.TablePKAndUKsColumns:
                    baseSqlTrl = new PKUniqConstraintColumnsTrl(BaseLocation + "/" + "TABLE-CONSTRAINT-PK-COLUMNS", iconnection);
                    break;
                case EnumTrls.TableChecksProperties:
                    baseSqlTrl = new TableCheckConstraintsTrl(BaseLocation + "/" + "CHECKCONSTRAINTS", iconnection);
                    break;
                case EnumTrls.TableFKsProperties:
                    baseSqlTrl = new TableForeignConstraintOptionsTrl(BaseLocation + "/" + "TABLE-CONSTRAINT-FK-OPTIONS", iconnection);
                    break;
                case EnumTrls.TableFKsColumns:
                    baseSqlTrl = new TableForeignConstraintColumnsTrl(BaseLocation + "/" + "TABLE-CONSTRAINT-FK-COLUMNS", iconnection);
                    break;
                case EnumTrls.ExtendedProperties:
                    baseSqlTrl = new TableExtendedPropertiesTrl(BaseLocation + "/" + "EXTENDEDPROPERTIES", iconnection);
                    break;
            }

            return baseSqlTrl;
        }

        protected override void LoadTrl(Enum enumTrls, BaseSqlTrl baseSqlTrl)
        {
            // Loaded results that arrive after dispose are dropped.
            if(IsDisposed)
                return;
            // Each cast assumes baseSqlTrl is the type GetTrl built for that flag; a mismatch
            // throws InvalidCastException.
            switch ((EnumTrls)enumTrls)
            {
                case EnumTrls.TableProperties:
                    OnPropertiesLoaded((TablePropertiesTrl)baseSqlTrl);
                    break;
                case EnumTrls.TableColumns:
                    OnColumnsLoaded((TableColumnTrl)baseSqlTrl);
                    break;
                case EnumTrls.TableConstraints:
                    OnConstraintsLoaded((TableConstraintsListTrl)baseSqlTrl);
                    break;
                case EnumTrls.TableIndexes:
                    OnIndexesLoaded((TableIndexesTrl)baseSqlTrl);
                    break;
                case EnumTrls.TablePKAndUKsProperties:
                    OnPKAndUKsPropertiesLoaded((PKUniqConstraintOptionsTrl)baseSqlTrl);
                    break;
                case EnumTrls.TablePKAndUKsColumns:
                    OnPKAndUKsColumnsLoaded((PKUniqConstraintColumnsTrl)baseSqlTrl);
                    break;
                case EnumTrls.TableChecksProperties:
                    OnChecksPropertiesLoaded((TableCheckConstraintsTrl)baseSqlTrl);
                    break;
                case EnumTrls.TableFKsProperties:
                    OnFKsPropertiesLoaded((TableForeignConstraintOptionsTrl)baseSqlTrl);
                    break;
                case EnumTrls.TableFKsColumns:
                    OnFKsColumnsLoaded((TableForeignConstraintColumnsTrl)baseSqlTrl);
                    break;
                case EnumTrls.ExtendedProperties:
                    OnExtendedPropertiesLoaded((BaseExtendedPropertiesTrl)baseSqlTrl);
                    break;
            }
        }

        protected override void OnLoaded(object oSender, RoutedEventArgs routedEventArgs)
        {
            // Finishes the properties object's initialization with DoNotLoadData before the base
            // handles the loaded event; PropertiesTarget has to be set by then.
            PropertiesTarget.OnInitializationDone(TableProperties.EnumInitialOptions.DoNotLoadData);
            base.OnLoaded(oSender, routedEventArgs);
        }

        protected override void OnWorkflowStarting(WorkflowInstance workflowInstance, WorkflowRuntime workflowRuntime, Dictionary<string, object> dicsoPropertiesValues)
        {
            // The data-provider manager is shared per workflow runtime through
            // ExternalDataExchangeService, and the first workflow to start creates and adds it.
            ExternalDataExchangeService externalDataExchangeService = workflowRuntime.GetService<ExternalDataExchangeService>();
            BaseTrlLoadingDataProviderManager baseTrlLoadingDataProviderManager =
                (BaseTrlLoadingDataProviderManager)externalDataExchangeService.GetService(typeof(BaseTrlLoadingDataProviderManager));

            if (baseTrlLoadingDataProviderManager == null)
            {
                baseTrlLoadingDataProviderManager = new TrlLoadingDataProviderManager();
                externalDataExchangeService.AddService(baseTrlLoadingDataProviderManager);
            }

            // Registers this object under the new instance id, the same key that
            // OnWorkflowCompleted removes.
            baseTrlLoadingDataProviderManager.Add(workflowInstance.InstanceId, this);
        }

        protected override void OnWorkflowCompleted(WorkflowCompletedEventArgs ePar)
        {
            WorkflowRuntime workflowRuntime = ePar.WorkflowInstance.WorkflowRuntime;
            ExternalDataExchangeService externalDataExchangeService = workflowRuntime.GetService<ExternalDataExchangeService>();
            BaseTrlLoadingDataProviderManager baseTrlLoadingDataProviderManager =
                (BaseTrlLoadingDataProviderManager)externalDataExchangeService.GetService(typeof(BaseTrlLoadingDataProviderManager));
            // The manager is taken from the service without a null check, so it is expected to
            // have been added by OnWorkflowStarting.
            baseTrlLoadingDataProviderManager.Remove(ePar.WorkflowInstance.InstanceId);
            // When the last registration goes, the manager is removed, so the next start creates a
            // fresh one.
            if (baseTrlLoadingDataProviderManager.Count <= 0)
            {
                externalDataExchangeService.RemoveService(baseTrlLoadingDataProviderManager);
            }

            // Temporary Trls are released whether or not GetInitialData reached the hand-off step.
            ClearTemporaryTrls();
        }

        #endregion

        #region Private methods

        private void OnPropertiesLoaded(TablePropertiesTrl tablePropertiesTrl)
        {
            // Kept in a field because OnColumnsLoaded passes it along with the columns, so
            // TableProperties must load before TableColumns. Otherwise the field's current value
            // is passed, which is null at start or after ClearTemporaryTrls.
            _tablePropertiesTrlTemp = tablePropertiesTrl;

            PropertiesTarget.OnTablePropertiesLoaded(_tablePropertiesTrlTemp);
        }
        private void OnColumnsLoaded(TableColumnTrl tableColumnTrl)
        {
            PropertiesTarget.OnColumnsLoaded(_tablePropertiesTrlTemp, tableColumnTrl);
        }
        /// <summary>
        /// This handler and the following ones only store their Trl; nothing reaches
        /// PropertiesTarget until GetInitialData handles TableIndexes.
        /// </summary>
        private void OnConstraintsLoaded(TableConstraintsListTrl tableConstraintsListTrl)
        {
            _tableConstraintsListTrlTemp = tableConstraintsListTrl;
        }
        private void OnIndexesLoaded(TableIndexesTrl tableIndexesTrl)
        {
            _tableIndexesTrlTemp = tableIndexesTrl;
        }
        private void OnPKAndUKsPropertiesLoaded(PKUniqConstraintOptionsTrl pkUniqConstraintOptionsTrl)
        {
            _pkUniqConstraintOptionsTrlTemp = pkUniqConstraintOptionsTrl;
        }
        private void OnPKAndUKsColumnsLoaded(PKUniqConstraintColumnsTrl pkUniqConstraintColumnsTrl)
        {
            _pkUniqConstraintColumnsTrlTemp = pkUniqConstraintColumnsTrl;
        }
        private void OnChecksPropertiesLoaded(TableCheckConstraintsTrl tableCheckConstraintsTrl)
        {
            _tableConstraintCheckInfoTrlTemp = tableCheckConstraintsTrl;
        }
        private void OnFKsPropertiesLoaded(TableForeignConstraintOptionsTrl foreignConstraintOptionsTrl)
        {
            _foreignConstraintOptionsTrlTemp = foreignConstraintOptionsTrl;
        }
        private void OnFKsColumnsLoaded(TableForeignConstraintColumnsTrl tableForeignConstraintColumnsTrl)
        {
            _tableForeignConstraintColumnsTrlTemp = tableForeignConstraintColumnsTrl;
        }

        private void OnExtendedPropertiesLoaded(BaseExtendedPropertiesTrl baseExtendedPropertiesTrl)
        {
            // Extended properties are applied at once, independent of the constraint hand-off.
            PropertiesTarget.OnExtPropertiesLoaded(baseExtendedPropertiesTrl);
        }

        /// <summary>
        /// Nulls every temporary Trl field, including the properties Trl that OnColumnsLoaded
        /// reads.
        /// </summary>
        private void ClearTemporaryTrls()
        {
            _tableConstraintsListTrlTemp = null;
            _tableIndexesTrlTemp = null;
            _pkUniqConstraintOptionsTrlTemp = null;
            _pkUniqConstraintColumnsTrlTemp = null;
            _tableConstraintCheckInfoTrlTemp = null;
            _foreignConstraintOptionsTrlTemp = null;
            _tableForeignConstraintColumnsTrlTemp = null;
            _tablePropertiesTrlTemp = null;
        }
        #endregion

        #region ITrlLoadingDataProvier Members

        /// <summary>
        /// Entry point for the workflow. It returns null after dispose or for a null or empty name.
        /// The workflow instance is resolved on the calling thread, then the work runs on the
        /// dispatcher thread.
        /// </summary>
        public IList GetInitialData(string sEnumValueName, IDictionary idicUserData)
        {
            IList listCountRows = null;

            if (IsDisposed) return listCountRows;
            if (string.IsNullOrEmpty(sEnumValueName)) return listCountRows;

            WorkflowInstance workflowInstance = GetCurrentWorkflowInstance(GetRuntimeCurrent());

            if (!CheckAccess())
            {
                // The overload is invoked synchronously on the dispatcher thread, and its result
                // is cast back to IList.
                return (IList)Dispatcher.Invoke((Func<WorkflowInstance, String, IList>)GetInitialData, workflowInstance, sEnumValueName);
            }

            return GetInitialData(workflowInstance, sEnumValueName);
        }

        /// <summary>
        /// Returns a one-item list describing what was found for the named Trl, or null. An unknown
        /// name, or None, leaves enumTrls at None and returns null.
        /// </summary>
        private IList GetInitialData(WorkflowInstance workflowInstance, string sEnumValueName)
        {
            {
                IList listCountRows = null;

                if (this.IsDisposed) return listCountRows;

                EnumTrls enumTrls = EnumTrls.None;
                // Matching is exact and case-sensitive against ToString of each value, so
                // "TableConstraints" matches but "tableconstraints" does not.
                foreach (EnumTrls enumTrlsTmp in Enum.GetValues(enumTrls.GetType()))
                {
                    if (sEnumValueName == enumTrlsTmp.ToString())
                    {
                        enumTrls = enumTrlsTmp;
                        break;
                    }
                }

                if (enumTrls != EnumTrls.None)
                {
                    switch (enumTrls)
                    {
                        case EnumTrls.TableConstraints:
                            {
                                // Reads the constraint list Trl without a null check, so
                                // TableConstraints must have been loaded first. With 3 rows,
                                // TableIndexes is queued and [3] is returned; with 0 rows, nothing
                                // is queued and [0] is returned.
                                Int32 iCount = _tableConstraintsListTrlTemp.FastTable.Rows.Count;
                                if (iCount > 0)
                                {
                                    // Start loading indexes
                                    WorkflowRuntime workflowRuntime = GetRuntimeCurrent();
                                    IConnection iconnection = workflowRuntime.GetService<IConnection>();
                                    EnqueueLoadingId(workflowInstance, EnumTrls.TableIndexes, iconnection);
                                }

                                listCountRows = new List<Int32>() { iCount };
                                return listCountRows;
                            }
                        case EnumTrls.TablePKAndUKsProperties:
                            {
                                // Queues PK/UK options and columns together only when
                                // CheckIsPKOrUniquePresent reports true for the constraint list;
                                // the answer is returned as a one-item Boolean list.
                                Boolean isPKOrUniquePresent = PropertiesTarget.CheckIsPKOrUniquePresent(_tableConstraintsListTrlTemp);
                                if (isPKOrUniquePresent)
                                {
                                    // Start loading PKs and UKs columns
                                    WorkflowRuntime workflowRuntime = GetRuntimeCurrent();
                                    IConnection iconnection = workflowRuntime.GetService<IConnection>();
                                    EnqueueLoadingId(workflowInstance, (EnumTrls.TablePKAndUKsProperties | EnumTrls.TablePKAndUKsColumns), iconnection);
                                }

                                listCountRows = new List<Boolean>() { isPKOrUniquePresent };
                                return listCountRows;
                            }

                        case EnumTrls.TableChecksProperties:
                            {
                                // Same pattern for check constraints, queuing only
                                // TableChecksProperties.
                                Boolean isCheckPresent = PropertiesTarget.CheckIsCheckPresent(_tableConstraintsListTrlTemp);
                                if (isCheckPresent)
                                {
                                    // Start loading checks
                                    WorkflowRuntime workflowRuntime = GetRuntimeCurrent();
                                    IConnection iconnection = workflowRuntime.GetService<IConnection>();
                                    EnqueueLoadingId(workflowInstance, EnumTrls.TableChecksProperties, iconnection);
                                }

                                listCountRows = new List<Boolean>() { isCheckPresent };
                                return listCountRows;
                            }
                        case EnumTrls.TableFKsProperties:
                            {
                                // Same pattern for foreign keys, queuing FK options and columns as
                                // one combined mask.
                                Boolean isFKPresent = PropertiesTarget.CheckIsFKPresent(_tableConstraintsListTrlTemp);
                                if (isFKPresent)
                                {
                                    // Start loading FKs columns
                                    WorkflowRuntime workflowRuntime = GetRuntimeCurrent();
                                    IConnection iconnection = workflowRuntime.GetService<IConnection>();
                                    EnqueueLoadingId(workflowInstance, (EnumTrls.TableFKsProperties | EnumTrls.TableFKsColumns), iconnection);
                                }

                                listCountRows = new List<Boolean>() { isFKPresent };
                                return listCountRows;
                            }

                        // TableIndexes is the only case that leaves the switch, so it reaches the
                        // hand-off below and returns null.
                        case EnumTrls.TableIndexes:
                            break;

                        default:
                            // Any other known member, such as TableProperties, returns null with
                            // no side effects.
                            return listCountRows;
                    }

                    // Passes every parked Trl in one call; any that were never queued, such as
                    // checks when none were found, are still null here. The fields are cleared
                    // right after.
                    PropertiesTarget.OnConstraintsAndIndexesLoaded(_tableConstraintsListTrlTemp, _tableIndexesTrlTemp,
                        _pkUniqConstraintOptionsTrlTemp, _pkUniqConstraintColumnsTrlTemp,
                        _tableConstraintCheckInfoTrlTemp,
                        _foreignConstraintOptionsTrlTemp, _tableForeignConstraintColumnsTrlTemp);

                    //Free objects:
                    ClearTemporaryTrls();
                }

                return listCountRows;
            }
        }

        #endregion

        #region Static methods

        public override void GetScript(StringBuilder sbScript, ScriptOptions scriptOptions)
        {
            GetScript(this, sbScript, scriptOptions);
        }

        /// <summary>
        /// Does nothing for a disposed object. Otherwise the options are stored on the shared
        /// PropertiesTarget, where they remain after the call, and its script is appended to
        /// sbScript.
        /// </summary>
        public static void GetScript(TableSqlObject tableSqlObject, StringBuilder sbScript, ScriptOptions scriptOptions)
        {
            if (tableSqlObject.IsDisposed) return;
            TableProperties tableProperties = tableSqlObject.PropertiesTarget;
            tableProperties.ScriptOptions = scriptOptions;

            sbScript.Append(tableProperties.GetScript());
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Temporary Trls are dropped only when disposing is true; base disposal runs in both
            // cases.
            if (disposing)
            {
                ClearTemporaryTrls();
            }
             base.Dispose(disposing);
        }
    }
}
