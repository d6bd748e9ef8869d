/*
 * Builds the CREATE script for one table and puts the objects it depends on in front of it, in
 * this order: rules, defaults, user data types and the partition function and scheme. The table's
 * own script comes next, followed by indexes that are not constraints and its DML triggers.
 * Loading runs through a workflow. GetWorkflowParameters starts only the table-object task.
 * OnBeforeWorkflowInitialize adds the named sequences. OnWorkflowStarted may enqueue constraint
 * and index loading, and LoadTrl stores those results in two temporary fields. GetInitialData
 * turns the stored results into index locations. The fields are cleared when the workflow
 * completes or on dispose.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Workflow.Activities;
using System.Workflow.Runtime;
using System.Collections;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.TrlLoading.Conditions;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Tables;
using Quest.Toad.SqlServer.Doe.Tables.Columns;
using Quest.Toad.SqlServer.Doe.UDT;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Common.Activities;
using TrlPartitionFunction = Quest.Toad.SqlServer.Trl.PartitionFunctions.PartitionFunctionTrl;
using TrlPartitionScheme = Quest.Toad.SqlServer.Trl.PartitionSchemes.PartitionSchemeTrl;
using Quest.Toad.SqlServer.Trl.PartitionSchemes;
using Quest.Toad.SqlServer.Trl.Uddts;
using Quest.Toad.SqlServer.Trl.Rules;
using Quest.Toad.SqlServer.Trl.Defaults;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.SqlServer.Doe.Triggers;
using TableTriggerObjectScriptTrl=Quest.Toad.SqlServer.Trl.Triggers.TableTriggerObjectScriptTrl;
using DMLTriggersTrl=Quest.Toad.SqlServer.Trl.Triggers.DMLTriggersTrl;
using TablePropertiesTrl = Quest.Toad.SqlServer.Trl.Tables.TableTrl;
using Quest.Toad.SqlServer.Common.Activities;

namespace Quest.Toad.SqlServer.Trl.Tables
{
    /// <summary>
    /// Table-specific script object: it supplies the script assembly and the workflow hooks for
    /// TableSqlObject and TableProperties.
    /// </summary>
    public class TableObjectScriptTrl : BaseSqlObjectScriptTrl<TableSqlObject, TableProperties>
    {
        #region Classes

        /// <summary>
        /// Bit flags, so values can be combined: TableConstraints | TableIndexes gives 0x0A in
        /// OnWorkflowStarted. Value names are also used through ToString as activity names and
        /// loading ids.
        /// </summary>
        [Flags]
        public enum EnumTasks
        {
            None = 0x00,
            TableSqlObject = 0x01,
            TableConstraints = 0x02,
            TableIndexes = 0x08,
            /// <summary>
            /// Name of the second sequence activity; GetInitialData handles it the same way as
            /// TableIndexes.
            /// </summary>
            IndexSqlObject = 0x10
        }

        #endregion

        #region Fields

        /// <summary>
        /// Set by OnIndexesLoaded, read by GetInitialData through GenerateIndexesTrlLocations,
        /// reset to null by ClearTemporaryTrls.
        /// </summary>
        private TableIndexesTrl _tableIndexesTrlTemp;
        /// <summary>
        /// Set by OnConstraintsLoaded and read together with _tableIndexesTrlTemp; both must be
        /// non-null before index locations can be generated.
        /// </summary>
        private TableConstraintsListTrl _tableConstraintsListTrlTemp;

        #endregion

        #region Constructors

        public TableObjectScriptTrl(string trlPath, IConnection iconn)
            : base(trlPath, iconn)
        {
        }

        #endregion

        #region Base members
		
        /// <summary>
        /// Reload is requested only when the options data was loaded with indexes off and the new
        /// request turns them on. For example, cached false and requested true gives true; cached
        /// true and requested false gives false.
        /// </summary>
        protected override bool IsNeedToReloadData(ScriptOptions scriptOptions)
        {
            bool bNeedToReloadData = false;

            bNeedToReloadData = !this.ScriptOptions_ITrlSourceAsynchronous.ScriptIndexesEnabled && scriptOptions.ScriptIndexesEnabled;

            return bNeedToReloadData;
        }

        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
        {
            // Flags on this clone are switched off step by step below, and the caller's object
            // stays unchanged. The index and trigger checks further down read the caller's
            // scriptOptions, not the clone.
            ScriptOptions newScriptOptions = scriptOptions.CloneDeep();
            StringBuilder ddl = new StringBuilder(ScriptUtils.DefaultObjectScriptLength);
            // The table properties get the same clone that is later passed to SqlObject.GetScript,
            // so both see the same option values.
            TableProperties tableProperties = SqlObject.PropertiesTarget;

            //set scripting options of the properties for the context
            tableProperties.ScriptOptions = newScriptOptions;

            //init the objects that we will need to scripting
            List<DbObject> udtsList = new List<DbObject>();
            List<DbObject> rulesList = new List<DbObject>();
            List<DbObject> defaultsList = new List<DbObject>();


            //first of all collect UDTs used in current table to ddl if needed 
            if (newScriptOptions.ScriptUddtsEnabled)
            {
                //collect udts used 
                foreach (TableColumnProperties columnProperties in tableProperties.ColumnsList)
                {
                    // Each column with a non-standard type adds its owner and name to udtsList. If
                    // ScriptUddtsEnabled is off, the list stays empty.
                    if (!columnProperties.DataType.DataTypeStandardIndicator)               //if custom data type than it is UDT
                        DbObject.AddObjectToList(udtsList, columnProperties.DataType.UdtOwner, columnProperties.DataType.UdtName);
                }
            }


            //collect rules and defaults that are related to UDT or are assigned to the table like this Column_name [data_type]implicitly binded objects. 
            //This information is needed just in case if current script require to script implicit binds.
            //Note: the situation when 'ScriptImplicitBinds' option is on and 'ScriptUddtsEnabled' is off, which means
            //some of related UDT may be absent in DB does not covered. 
            //This situation must be handled on the level of UI. When 'ScriptImplicitBinds' option is on then 'ScriptUddtsEnabled' 
            //option has to be on too. 
            if (newScriptOptions.ScriptRulesEnabled || newScriptOptions.ScriptDefaultsEnabled)
            {
                //collect implicit binded objects that are related to UDT
                foreach (DbObject udtObject in udtsList)
                {
                    // Each collected UDT is loaded to find the rule and default bound to it. With
                    // no UDTs collected, only the column loop below adds entries.
                    UddtTrl uddtTrl = UddtTrl.GetUddtTrl(Connection, tableProperties.TableDatabase, udtObject.ObjectOwner, udtObject.ObjectName);
                    UdtProperties udtProperties = new UdtProperties(uddtTrl, Connection, EnumActionType.CreateLike);

                    //add rule to rule list
                    if (newScriptOptions.ScriptRulesEnabled && !String.IsNullOrEmpty(udtProperties.RuleName) && !String.IsNullOrEmpty(udtProperties.RuleOwner))
                        DbObject.AddObjectToList(rulesList, udtProperties.RuleOwner, udtProperties.RuleName);

                    //add default to default list
                    if (newScriptOptions.ScriptDefaultsEnabled && !String.IsNullOrEmpty(udtProperties.DefaultName) && !String.IsNullOrEmpty(udtProperties.DefaultOwner))
                        DbObject.AddObjectToList(defaultsList, udtProperties.DefaultOwner, udtProperties.DefaultName);
                }

                //collect implicit binded objects that are not related to UDT. for instance those created just for a characters range of the table columns
                foreach (TableColumnProperties columnProperties in tableProperties.ColumnsList)
                {
                    //add rule to rule list
                    if (newScriptOptions.ScriptRulesEnabled && !String.IsNullOrEmpty(columnProperties.RuleName) && !String.IsNullOrEmpty(columnProperties.RuleOwner))
                        DbObject.AddObjectToList(rulesList, columnProperties.RuleOwner, columnProperties.RuleName);

                    //add default to default list
                    if (newScriptOptions.ScriptDefaultsEnabled && !String.IsNullOrEmpty(columnProperties.DefaultObjectNameOrig) && !String.IsNullOrEmpty(columnProperties.DefaultObjectOwnerOrig))
                        DbObject.AddObjectToList(defaultsList, columnProperties.DefaultObjectOwnerOrig, columnProperties.DefaultObjectNameOrig);
                }
            }



            //script additional objects
            //add rules
            if (newScriptOptions.ScriptRulesEnabled)
            {
                // The rule list may contain entries taken both from UDTs and from columns. Every
                // entry is scripted ahead of the UDTs and the table so that later binds refer to
                // existing rules. Bindings are turned off, as for defaults below: the rule's
                // binds would refer to columns and types that are not created yet.
                bool ruleBindingsEnabled = newScriptOptions.BindingsEnabled;
                // The original value was saved just above and is restored after the loop, so the
                // UDT scripts further down still see the caller's binding setting.
                newScriptOptions.BindingsEnabled = false;
                foreach (DbObject ruleObject in rulesList)
                {
                    //get script for an object
                    string ruleObjectLocator = RuleTrl.GetRuleTrlLocation(Connection, tableProperties.TableDatabase, ruleObject.ObjectOwner, ruleObject.ObjectName);
                    // Each rule gets its own script object from a locator built from database,
                    // owner and name; its output is appended as its own line.
                    RuleObjectScriptTrl ruleObjectScriptTrl = RuleObjectScriptTrl.GetRuleObjectScriptTrl(ruleObjectLocator, Connection);

                    //append ddl of the script to main script
                    ddl.AppendLine(ruleObjectScriptTrl.GetScript(newScriptOptions));
                }
                // Restores the saved binding flag on the clone before the next group is scripted.
                newScriptOptions.BindingsEnabled = ruleBindingsEnabled;
            }
            // Cleared even when rules were scripted, so the later UDT, partition and table scripts
            // all see rules as off in the clone.
            newScriptOptions.ScriptRulesEnabled = false;	//if script option is off don't do binding

            // defaults must be scripted before UDTs because UDT definition include default binding options (and default must exist at that time)
            if (newScriptOptions.ScriptDefaultsEnabled)
            {
                //store bindings script setting
                bool bindingsScriptEnabled = newScriptOptions.BindingsEnabled;

                //turn off bindings
                newScriptOptions.BindingsEnabled = false;

                //add defaults
                foreach (DbObject defaultObject in defaultsList)
                {
                    //get script for an object
                    string defaultObjectLocator = DefaultTrl.GetDefaultTrlLocation(Connection, tableProperties.TableDatabase, defaultObject.ObjectOwner, defaultObject.ObjectName);
                    // Same pattern as rules: bindings are off for these calls, and each default's
                    // script is appended as its own line.
                    DefaultObjectScriptTrl defaultObjectScriptTrl = DefaultObjectScriptTrl.GetDefaultObjectScriptTrl(defaultObjectLocator, Connection);

                    //append ddl of the script to main script
                    ddl.AppendLine(defaultObjectScriptTrl.GetScript(newScriptOptions));
                }

                //restore bindings script setting
                newScriptOptions.BindingsEnabled = bindingsScriptEnabled;
            }
            // Cleared even when defaults were scripted, so no later nested script sees defaults as
            // enabled.
            newScriptOptions.ScriptDefaultsEnabled = false;	//if script option is off don't do binding

            //script UDTs
            if (newScriptOptions.ScriptUddtsEnabled)
            {
                // UDTs come after rules and defaults, with BindingsEnabled back at its original
                // value, so UDT binds can refer to the objects created above.
                foreach (DbObject udtObject in udtsList)
                {
                    //get script for an object
                    string udtObjectLocator = UddtTrl.GetUddtTrlLocation(Connection, tableProperties.TableDatabase, udtObject.ObjectOwner, udtObject.ObjectName);
                    UddtObjectScriptTrl udtObjectScriptTrl = UddtObjectScriptTrl.GetUddtObjectScriptTrl(udtObjectLocator, Connection);

                    //append ddl of the script to main script
                    ddl.AppendLine(udtObjectScriptTrl.GetScript(newScriptOptions));
                }
            }
            // Cleared so that the partition and table scripts below run with UDT scripting off.
            newScriptOptions.ScriptUddtsEnabled = false;	//if script option is off don't do binding

            //if need script partitioning
            if (!Utils.IsAzure(Connection) && (Connection.Version.Major >= 9) && newScriptOptions.ScriptPartitionSchemeEnabled)
            {
                // Partition data is read from the PROPERTIES child of the base location, only for
                // non-Azure servers with major version 9 or higher.
                TablePropertiesTrl tableTrl = new TablePropertiesTrl(this.BaseTrl.Location + "/PROPERTIES", Connection);
                if (tableTrl.Partitioned)
                {
                    // Scheme and function are both located in the parser's schema, using the names
                    // recorded in the table properties.
                    string partitionSchemeLocation = TrlPartitionScheme.GetTrlLocator(Connection, Parser.Schema, tableTrl.PartitionScheme);
                    string partitionFunctionLocation = TrlPartitionFunction.GetTrlLocator(Connection, Parser.Schema, tableTrl.PartitionFunction);
                    PartitionSchemeObjectScriptTrl partitionSchemeObjectScriptTrl = PartitionSchemeObjectScriptTrl.GetPartitionSchemeObjectScriptTrl(partitionSchemeLocation, Connection);
                    Quest.Toad.SqlServer.Trl.PartitionFunctions.PartitionFunctionObjectScriptTrl partitionFunctionObjectScriptTrl = Quest.Toad.SqlServer.Trl.PartitionFunctions.PartitionFunctionObjectScriptTrl.GetPartitionFunctionObjectScriptTrl(partitionFunctionLocation, Connection);

                    // The function is appended before the scheme because CREATE PARTITION SCHEME
                    // names an existing partition function.
                    ddl.AppendLine(partitionFunctionObjectScriptTrl.GetScript(newScriptOptions));
                    ddl.AppendLine(partitionSchemeObjectScriptTrl.GetScript(newScriptOptions));
                }
            }

            //add the scripint resulting from table scripting
            SqlObject.GetScript(ddl, newScriptOptions, (EventArgs)null);
            
            //if script need internal indexes (exception: unique contraints)
            if (scriptOptions.ScriptIndexesEnabled)
            {
                // Constraints and indexes are loaded straight from child locations here rather
                // than from the temporary fields the workflow fills.
                TableConstraintsListTrl constraintsTrl = new TableConstraintsListTrl(BaseTrl.Location + "/TABLE-CONSTRAINT", Connection);
                List<string> constraints = constraintsTrl.ConstraintNames;

                TableIndexesTrl tableInternalIndexesTrl = new TableIndexesTrl(BaseTrl.Location + "/INDEXES", Connection);
                foreach (ITrl indexInfo in tableInternalIndexesTrl.GetTrls())
                {
                    // An index whose name matches a constraint name is left out here, which
                    // matches the unique-constraint exception named in the comment above.
                    if (!constraints.Contains(indexInfo.Parser.DatabaseObject))
                    {
                        IndexObjectScriptTrl indexObjectScript = IndexObjectScriptTrl.GetTrl(indexInfo.Location, Connection);
                        
                        // Uses Append, not AppendLine, so the separation between consecutive index
                        // scripts depends on the text each script returns.
                        ddl.Append(indexObjectScript.GetScript(newScriptOptions));                        
                    }
                }
            }

            //add triggers
            if (scriptOptions.ScriptTriggersEnabled)
            {
                // Triggers are found through the base parser's schema, Extra[1] and
                // DatabaseObject, the same arguments used by ExtendedPropInfo.
                DMLTriggersTrl dmlTriggers = DMLTriggersTrl.GetTrl(
                                                        BaseTrl.Connection,
                                                        BaseTrl.Parser.Schema,
                                                        BaseTrl.Parser.Extra[1],
                                                        BaseTrl.Parser.DatabaseObject);
                // Each returned trigger location is scripted with the clone and appended without
                // an added line break.
                foreach (ITrl trlInfo in (List<ITrl>)dmlTriggers.GetTrls())
                {
                    TableTriggerObjectScriptTrl triggerObjectScript = TableTriggerObjectScriptTrl.GetTableTriggerObjectScriptTrl(
                        trlInfo.Location, Connection);
                    ddl.Append(triggerObjectScript.GetScript(newScriptOptions));
                }
            }
            // Wraps everything collected in the builder, in the order it was appended.
            ScriptClass script = new ScriptClass(ddl);
            return script;
        }

        /// <summary>
        /// Object properties are loaded only when SSPlatforms reports that partitioning is
        /// possible.
        /// </summary>
        public override bool IsNeedLoadObjectProperties()
        {
            return SSPlatforms.IsPossiblePartitioning;
        }

		/// <summary>
		/// Each read builds a new parser and a new TableTrl from Location. Only the first two Extra
		/// entries are kept, so three entries become two, and Location needs at least two entries
		/// or indexing fails.
		/// </summary>
		public override ITrl BaseTrl
        {
            get
            {
                TrlParser parser = new TrlParser(Location);
                parser.Extra = new string[] { parser.Extra[0], parser.Extra[1] };
                return new TableTrl(parser.Trl, Connection);
            }
        }

        public override ToadObjectType ObjectType             { [DebuggerStepThrough]get { return ToadObjectType.Table; } }

        /// <summary>
        /// Built on every read from the parser's schema, Extra[1] and object name.
        /// </summary>
        public override ExtendedPropsObjectInfo ExtendedPropInfo
        {
            get
            {
                return ExtendedPropsObjectInfo.GetTableInfo(Connection, Parser.Schema, Parser.Extra[1], Parser.DatabaseObject);
            }
        }

        #endregion

        #region Workflow

        /// <summary>
        /// Only the TableSqlObject task is in the initial mask. Constraint and index loading is
        /// added in OnWorkflowStarted when the condition allows it.
        /// </summary>
        protected override void GetWorkflowParameters(ScriptOptions scriptOptions, out Type typeWorkflow, out Enum enumMaskToLoad)
        {
            typeWorkflow = typeof(TableObjectsLoadActivity);
            enumMaskToLoad = EnumTasks.TableSqlObject;
        }

        protected override void OnBeforeWorkflowInitialize(WorkflowRuntime workflowRuntime, Dictionary<string, object> dicsoPropertiesValues)
        {
            base.OnBeforeWorkflowInitialize(workflowRuntime, dicsoPropertiesValues);

            // The workflow is taken from the dictionary under the script-workflow property name.
            // The sequences added below are named after enum values, and GetSqlObject looks them
            // up by name.
            SequentialWorkflowActivity workflow = (SequentialWorkflowActivity)dicsoPropertiesValues[LoadSqlObjectActivity.ScriptWorkflowProperty.Name];

            workflow.Activities.Add(new SequenceActivity(EnumTasks.TableSqlObject.ToString()));
            workflow.Activities.Add(new SequenceActivity(EnumTasks.IndexSqlObject.ToString()));
        }

        protected override void OnWorkflowStarted(WorkflowInstance workflowInstance, WorkflowRuntime workflowRuntime, Enum enumMaskToLoad)
        {
            // The condition is built from the current mask but is checked only for the
            // TableIndexes id.
            IgnoreLoadTrlDataCondition ldCondition = new IgnoreLoadTrlDataCondition(enumMaskToLoad);
            //this is an indexes task but we have only one value, see bellow.
            ldCondition.LoadingIdToCheck = EnumTasks.TableIndexes.ToString();

            // NOTE: this is only for indexes !!
            if (ldCondition.Evaluate(null, workflowRuntime as IServiceProvider))
            {
                // When the condition evaluates true, constraints and indexes are enqueued together
                // as one combined mask.
                EnqueueLoadingId(workflowInstance,
                    EnumTasks.TableConstraints | EnumTasks.TableIndexes,
                    Connection);
            }
        }

        protected override void OnWorkflowCompleted(WorkflowCompletedEventArgs ePar)
        {
            // Drops the stored constraint and index lists once the workflow is finished with them.
            ClearTemporaryTrls();
        }

        /// <summary>
        /// Nothing is stored after disposal. Only the constraint and index tasks are handled; any
        /// other value falls through the switch.
        /// </summary>
        protected override void LoadTrl(Enum enumTrls, BaseSqlTrl baseSqlTrl)
        {
            if (!(this.IsDisposed))
            {
                // The casts go through object because a value typed as Enum or as a base class
                // cannot be cast straight to the specific type.
                switch ((TableObjectScriptTrl.EnumTasks)(object)enumTrls)
                {
                    case TableObjectScriptTrl.EnumTasks.TableConstraints:
                        {
                            OnConstraintsLoaded((TableConstraintsListTrl)(object)baseSqlTrl);
                            break;
                        }
                    case TableObjectScriptTrl.EnumTasks.TableIndexes:
                        {
                            OnIndexesLoaded((TableIndexesTrl)(object)baseSqlTrl);
                            break;
                        }
                }
            }
        }

        protected override string GetTrlLocation(string sBaseLocation, Enum enumTrls)
        {
            // Child locations for each task come from the shared loader, keyed by the table object
            // type.
            string trlLocation = DatabaseObjectsLoader.GetTrlLocation(ToadObjectType.Table, sBaseLocation, enumTrls);
            return trlLocation;
        }

        protected override TableSqlObject GetSqlObject(WorkflowCompletedEventArgs ePar)
        {
            TableSqlObject tableSqlObject = null;

            // The table sequence is found by the enum value's name, and its first child activity
            // is expected to be a SqlObjectScriptActivity holding the loaded object.
            SequenceActivity sequenceActivity = (SequenceActivity)(ScriptData.GetActivityByName(Quest.Toad.SqlServer.Trl.Tables.TableObjectScriptTrl.EnumTasks.TableSqlObject.ToString()));
            SqlObjectScriptActivity scriptActivity = (SqlObjectScriptActivity)(sequenceActivity.Activities[0]);
            tableSqlObject = (TableSqlObject)scriptActivity.SqlObject;

            return tableSqlObject;
        }

        protected override IList GetInitialData(WorkflowInstance workflowInstance, string sEnumValueName, IDictionary idicUserData)
        {
            // Data from the base class takes priority. The table-specific mapping runs only when
            // the base returns null.
            IList initialData = base.GetInitialData(workflowInstance, sEnumValueName, idicUserData);
            if (initialData != null)
            {
                return initialData;
            }

            Quest.Toad.SqlServer.Trl.Tables.TableObjectScriptTrl.EnumTasks enumTask = Quest.Toad.SqlServer.Trl.Tables.TableObjectScriptTrl.EnumTasks.None;
            // Maps the name back to an enum value by comparing ToString results. For example,
            // "TableIndexes" gives TableIndexes, and an unknown name stays None, so the method
            // returns null.
            foreach (Quest.Toad.SqlServer.Trl.Tables.TableObjectScriptTrl.EnumTasks enumValue in Enum.GetValues(enumTask.GetType()))
            {
                if (sEnumValueName == enumValue.ToString())
                {
                    enumTask = enumValue;
                    break;
                }
            }

            // At this spot prepare the script loading considering all items passed to the constructor
            if (enumTask != Quest.Toad.SqlServer.Trl.Tables.TableObjectScriptTrl.EnumTasks.None)
            {
                Quest.Toad.SqlServer.Trl.Tables.TableObjectScriptTrl.EnumTasks enumTasks = enumTask;
                switch (enumTasks)
                {
                    case Quest.Toad.SqlServer.Trl.Tables.TableObjectScriptTrl.EnumTasks.TableSqlObject:
                    {
                        // The table task enqueues a new CreateLike TableSqlObject for the base
                        // location; initialData stays null in this branch.
                        EnqueueLoadingId(
                            workflowInstance,
                            sEnumValueName,
                            new TableSqlObject(this.BaseTrl.Location, EnumActionType.CreateLike)
                        );
                        break;
                    }
                    case Quest.Toad.SqlServer.Trl.Tables.TableObjectScriptTrl.EnumTasks.TableIndexes:
                    case Quest.Toad.SqlServer.Trl.Tables.TableObjectScriptTrl.EnumTasks.IndexSqlObject:
                    {
                        // Needs both temporary fields already set by LoadTrl, because the helper
                        // reads them without null checks.
                        IList<string> trlLocations = GenerateIndexesTrlLocations(_tableIndexesTrlTemp, _tableConstraintsListTrlTemp);
                        if (trlLocations != null)
                        {
                            // When no index qualifies, the helper returns null and initialData
                            // stays null.
                            initialData = trlLocations.ToArray();
                        }

                    	break;
                    }
                }
            }

            return initialData;
        }

        #endregion

        #region Events handling

        /// <summary>
        /// Stores the list for later use by GetInitialData.
        /// </summary>
        private void OnConstraintsLoaded(TableConstraintsListTrl tableConstraintsListTrl)
        {
            _tableConstraintsListTrlTemp = tableConstraintsListTrl;
        }

        /// <summary>
        /// Stores the list for later use by GetInitialData.
        /// </summary>
        private void OnIndexesLoaded(TableIndexesTrl tableIndexesTrl)
        {
            _tableIndexesTrlTemp = tableIndexesTrl;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Uses the same name filter as GetScriptFromDoeObject. It returns null rather than an
        /// empty list when every index matches a constraint name or there are no indexes.
        /// </summary>
        private IList<string> GenerateIndexesTrlLocations(TableIndexesTrl tableIndexesTrl, TableConstraintsListTrl tableConstraintsListTrl)
        {
            List<string> trlLocations = null;
            List<string> constraints = tableConstraintsListTrl.ConstraintNames;
            foreach (ITrl indexInfo in (List<ITrl>)tableIndexesTrl.GetTrls())
            {
                if (!constraints.Contains(indexInfo.Parser.DatabaseObject))
                {
                    // The list is created on the first kept index, with starting capacity 4.
                    if (trlLocations == null)
                        trlLocations = new List<string>(4);

                    trlLocations.Add(indexInfo.Location);
                }
            }
            return trlLocations;
        }

        /// <summary>
        /// Called both on workflow completion and on dispose, so both paths leave the fields null.
        /// </summary>
        private void ClearTemporaryTrls()
        {
            _tableConstraintsListTrlTemp = null;
            _tableIndexesTrlTemp = null;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Converts a base object locator into the object-script locator and builds an instance for
        /// it.
        /// </summary>
        public static TableObjectScriptTrl GetTableObjectScriptTrl(string trlBaseObject,
                                                                   IConnection connection)
        {
            string trlLocation = BaseObjectScriptTrl.GetObjectScriptTrlLocation(trlBaseObject);
            TableObjectScriptTrl tableObjectScriptTrl = new TableObjectScriptTrl(trlLocation, connection);
            return tableObjectScriptTrl;
        }

        #endregion

        /// <summary>
        /// Managed cleanup clears the temporary lists before the base class disposes its own state.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearTemporaryTrls();
            }
            base.Dispose(disposing);
        }
    }
}
