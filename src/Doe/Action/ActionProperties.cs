/*
 * Turns one administrative action on one SQL Server object, identified by its trail (Trl), into
 * T-SQL script text. The action kind is fixed at construction, and GetScript switches on it. Each
 * private generator appends statements to one shared StringBuilder, reading names from Trl.Parser
 * (Schema, Extra[n], DatabaseObject) and options from the loosely typed extraProperties argument.
 * Generators may also add NotificationInfo entries for related trails to _notifyList, which
 * GetScript resets on entry and returns with the action's own entry last. A caller running several
 * actions passes the same prevDatabase string by reference to each call, so a USE statement is
 * written only when the target database changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Torritix.Common.Attributes;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Notification;
using Quest.Toad.Doe;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.DataTypes;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.RestoreDatabase;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Trl.Indexes;
using Quest.Toad.SqlServer.Trl.Jobs;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Trl.Triggers;
using Quest.Toad.SqlServer.Trl.Tables;
using Quest.Toad.SqlServer.Trl.Views;
using System.Text;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Triggers;
using Quest.Toad.SqlServer.Trl.Defaults;
using Quest.Toad.SqlServer.Trl.ResourceGovernor;
using Quest.Toad.SqlServer.Trl.ServerProperties;
using Quest.Toad.SqlServer.Doe.ServerProperties;

using Quest.Toad.SqlServer.Trl.Databases;



using Quest.Toad.SqlServer.Doe.Databases;
using Quest.Toad.SqlServer.Common.Processes;
using Quest.Compare.General.Sys;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.SqlServer.Trl.Sequences;
using Quest.Toad.SqlServer.Trl.Traces;
using Quest.Toad.SqlServer.Doe.Traces;

namespace Quest.Toad.SqlServer.Doe.Action
{
    /// <summary>
    /// Implements generating scripts for all kinds of Actions 
    /// </summary>
    public sealed class ActionProperties : BaseSqlObjectProperties
    {
        /// <summary>
        /// Action kind chosen in the constructor. GetScript's switch reads it on every call and
        /// nothing reassigns it, so one instance always produces the same kind of script.
        /// </summary>
        private EnumActionRHSType _actionTypeRHS;

        /// <summary>
        /// Backing store for Tag. Only the trace-create path reads it, and there it is cast to
        /// DBObjectIDStruct. A non-null value of any other type therefore makes that path throw an
        /// InvalidCastException.
        /// </summary>
        private object _oTag;
        
        //list of objects that will be notified for the action
        private List<NotificationInfo> _notifyList = new List<NotificationInfo>() ;

        /// <summary>
        /// constructor of the properties class
        /// </summary>
        /// <param name="trl">the corresponding trail of the item for which we generate the script</param>
        /// <param name="actionTypeRHS">the type of the action</param>
        public ActionProperties(ITrl trl, EnumActionRHSType actionTypeRHS)
        {
            // The trail supplies the connection, location and parsed name parts that every
            // generator reads. A trail of a narrower type (IndexTrl, TraceTrl, DatabaseTrl and so
            // on) enables the paths that cast to it or test for it.
            Trl = trl;
            _actionTypeRHS = actionTypeRHS;
        }

        /// <summary>
        /// Tag object
        /// </summary>
        [Browsable(false)]
        public object Tag 
        {
            get { return _oTag; }
            set { _oTag = value; }
        }

        /// <summary>
        /// gets the actions script
        /// </summary>
        /// <param name="prevDatabase">the previous database</param>
        /// <returns></returns>
        public List<NotificationInfo> GetScript(ref string prevDatabase)
        {
            // Overload for actions that need no options. Passing null makes each option-driven
            // generator fall back to its defaults: a sequence reset becomes a plain RESTART, and a
            // database check uses a fresh CheckDatabaseOptions for the connection.
            return GetScript(null, ref prevDatabase);
        }

        /// <summary>
        /// Get the action script
        /// </summary>
        /// <param name="extraProperties">any properties to take into consideration</param>
        /// <returns>a List of objects that will be notified for the action</returns>
        public List<NotificationInfo> GetScript(object extraProperties, ref string prevDatabase)
        {
            // A fresh list on each call, so notifications from an earlier call are not returned
            // again. Generators called from the switch add their entries to this field directly,
            // so it must be replaced before the switch runs, not after.
            _notifyList = new List<NotificationInfo>();
            StringBuilder sbScript = new StringBuilder();
            ITrl clonedTrl = Trl;
            // Each case picks one generator, and most database-scoped ones are preceded by
            // GenerateUseDatabase. An action value with no case here leaves the builder empty, yet
            // a notification with empty text is still added below. extraProperties is converted
            // with "as", so an options object of the wrong type arrives as null and the generator
            // behaves as if none were given.
            switch (_actionTypeRHS)
            {
                case EnumActionRHSType.TableIndexRebuild:
                    GenerateUseDatabase(sbScript, Trl, ref prevDatabase);
                    GenerateScriptForTableIndexRebuild(sbScript);
                    break;
                case EnumActionRHSType.FileGroupCheckDataOnly:
                    GenerateUseDatabase(sbScript, Trl, ref prevDatabase);
                    GenerateScriptForFileGroupCheckDataOnly(sbScript);
                    break;
                case EnumActionRHSType.TableForeignKeyEnable:
                    GenerateUseDatabase(sbScript, Trl, ref prevDatabase);
                    GenerateScriptForEnableAndDisableConstraint(sbScript, true);
                    break;
                case EnumActionRHSType.TableForeignKeyDisable:
                    GenerateUseDatabase(sbScript, Trl, ref prevDatabase);
                    GenerateScriptForEnableAndDisableConstraint(sbScript, false);
                    break;
                case EnumActionRHSType.FileGroupCheck:
                    GenerateUseDatabase(sbScript, Trl, ref prevDatabase);
                    GenerateScriptForFileGroupCheck(sbScript);
                    break;
                case EnumActionRHSType.TableIndexUpdateStatistics:
                    GenerateUseDatabase(sbScript, Trl, ref prevDatabase);
                    // A null or mistyped options object here gives an empty option string, so the
                    // statement is written without any WITH clause.
                    GenerateScriptForTableIndexUpdateStatistics(sbScript, extraProperties as TableStatisticsUpdateOptions);
                    break;
                case EnumActionRHSType.TableIndexCheck:
                    GenerateUseDatabase(sbScript, Trl, ref prevDatabase);
                    GenerateScriptForTableIndexCheck(sbScript);
                    break;
                // The unbind cases emit their own USE statement, so prevDatabase is set to their
                // database after them. The job cases run against msdb and leave it unchanged.
                case EnumActionRHSType.TableColumnUnbindFromDefault:
                    GenerateScriptForTableColumnUnbindFromDefault(sbScript);
                    prevDatabase = Trl.Parser.Schema;
                    break;
                case EnumActionRHSType.TableConstraintEnable:
                    GenerateUseDatabase(sbScript, Trl, ref prevDatabase);
                    GenerateScriptForEnableAndDisableConstraint(sbScript, true);
                    break;
                case EnumActionRHSType.TableConstraintDisable:
                    GenerateUseDatabase(sbScript, Trl, ref prevDatabase);
                    GenerateScriptForEnableAndDisableConstraint(sbScript, false);
                    break;
                case EnumActionRHSType.TableConstraintsEnableAll:
                    GenerateUseDatabase(sbScript, Trl, ref prevDatabase);
                    GenerateScriptForEnableAndDisableAllConstraints(sbScript, true);
                    break;
                case EnumActionRHSType.TableConstraintsDisableAll:
                    GenerateUseDatabase(sbScript, Trl, ref prevDatabase);
                    GenerateScriptForEnableAndDisableAllConstraints(sbScript, false);
                    break;
                case EnumActionRHSType.TableCompileDependencies:
                    GenerateUseDatabase(sbScript, Trl, ref prevDatabase);
                    GenerateScriptForTableCompileDependencies(sbScript);
                    break;
                case EnumActionRHSType.TableColumnUnbindFromRule:
                    GenerateScriptForTableColumnUnbindFromRule(sbScript);
                    prevDatabase = Trl.Parser.Schema;
                    break;
                case EnumActionRHSType.JobStart:
                    // Start and stop share one generator; the flag selects sp_start_job or
                    // sp_stop_job. Only the start form uses the starting step and target server
                    // from the options.
                    GenerateScriptForStartAndStopJob(sbScript, (extraProperties as JobStartOptions), true);
                    break;
                case EnumActionRHSType.StopStart:
                    GenerateScriptForStartAndStopJob(sbScript, (extraProperties as JobStartOptions), false);
                    break;
                case EnumActionRHSType.JobEnable:
                    // Job enabling and disabling call msdb procedures by their full path, so no
                    // USE is written and prevDatabase keeps whatever database the previous action
                    // left current.
                    GenerateScriptForJobEnableDisable(sbScript, true);
                    break;
                case EnumActionRHSType.JobDisable:
                    GenerateScriptForJobEnableDisable(sbScript, false);
                    break;
                case EnumActionRHSType.RuleColumnUnbind:
                    GenerateScriptForRuleColumnUnbind(sbScript);
                    prevDatabase = Trl.Parser.Schema;
                    break;
                case EnumActionRHSType.RuleDatatypeUnbind:
                    GenerateScriptForRuleDatatypeUnbind(sbScript);
                    prevDatabase = Trl.Parser.Schema;
                    break;
                case EnumActionRHSType.SQLMailEnable:
                case EnumActionRHSType.SQLMailDisable:
                    // The flag passed is true for SQLMailDisable and false for SQLMailEnable. The
                    // generator maps false to a configured value of 1 and true to 0, so the enable
                    // action writes 1 and the disable action writes 0.
                    GenerateScriptForEnableAndDisableSQLMail(sbScript, _actionTypeRHS != EnumActionRHSType.SQLMailEnable);
                    break;
                case EnumActionRHSType.AlertEnable:
                case EnumActionRHSType.AlertDisable:
                    GenerateScriptForEnableAndDisableAlert(sbScript, _actionTypeRHS == EnumActionRHSType.AlertEnable);
                    break;
                case EnumActionRHSType.OperatorEnable:
                case EnumActionRHSType.OperatorDisable:
                    GenerateScriptForEnableAndDisableOperator(sbScript, _actionTypeRHS == EnumActionRHSType.OperatorEnable);
                    break;
                case EnumActionRHSType.UDDTUnbindFromDefault:
                    GenerateScriptForUDDTUnbindFromDefault(sbScript);
                    prevDatabase = Trl.Parser.Schema;
                    break;
                case EnumActionRHSType.UDDTUnbindFromRule:
                    GenerateScriptForUDDTUnbindFromRule(sbScript);
                    prevDatabase = Trl.Parser.Schema;
                    break;
                case EnumActionRHSType.FullTextIndexingEnable:
                    GenerateScriptForFullTextIndexing(sbScript, true);
                    // Full-text enabling and disabling write their own USE statement, like the
                    // unbind cases, so the tracked database is moved to this one afterwards. The
                    // next action on the same database then does not repeat it.
                    prevDatabase = Trl.Parser.Schema;
                    break;
                case EnumActionRHSType.FullTextIndexingDisable:
                    GenerateScriptForFullTextIndexing(sbScript, false);
                    prevDatabase = Trl.Parser.Schema;
                    break;
                case EnumActionRHSType.TriggerEnable:
                    // Trigger actions write no USE and leave prevDatabase unchanged; the whole
                    // statement comes from TriggerProperties.
                    GenerateScriptForTrigger(sbScript, true);
                    break;
                case EnumActionRHSType.TriggerDisable:
                    GenerateScriptForTrigger(sbScript, false);
                    break;
                case EnumActionRHSType.CheckTable:
                    GenerateUseDatabase(sbScript, Trl, ref prevDatabase);
                    GenerateScriptForCheckTable(sbScript);
                    break;
                case EnumActionRHSType.TraceStart:
                case EnumActionRHSType.TraceStop:
                case EnumActionRHSType.TraceCreate:
                    // Maps the trace action to the generic action kind the trace generator
                    // expects: TraceCreate to Create, TraceStop to Drop and TraceStart to Alter.
                    // Only Drop turns the trace status off; Create and Alter both leave it
                    // running.
                    GenerateScriptForCreateOrStartOrStopTrace(
                        sbScript,
                        _actionTypeRHS == EnumActionRHSType.TraceCreate ? EnumActionType.Create
                        : _actionTypeRHS == EnumActionRHSType.TraceStop ? EnumActionType.Drop : EnumActionType.Alter,
                        extraProperties as TraceStartOptions);
                    break;
                case EnumActionRHSType.ResourceGovernorDisable:
                    GenerateScriptForResourceGovernorDisable(sbScript);
                    break;
                case EnumActionRHSType.ResourceGovernorEnable:
                    GenerateScriptForResourceGovernorEnable(sbScript);
                    break;
                case EnumActionRHSType.UpdateStatistics:
                    GenerateUseDatabase(sbScript, Trl, ref prevDatabase);
                    GenerateScriptForUpdateStatistics(sbScript, extraProperties as TableStatisticsUpdateOptions);
                    break;
                case EnumActionRHSType.ResourceGovernorResetStatistics:
                    GenerateScriptForResourceResetStatistics(sbScript);
                    break;
                case EnumActionRHSType.IndexEnable:
                    // Index enabling and disabling take prevDatabase themselves, because they may
                    // script several indexes and call GenerateUseDatabase once per index.
                    GenerateScriptForEnableDisableIndex(sbScript, true, (extraProperties as IndexEnableOptions), ref prevDatabase);
                    break;
                case EnumActionRHSType.IndexDisable:
                    GenerateScriptForEnableDisableIndex(sbScript, false, (extraProperties as IndexEnableOptions), ref prevDatabase);
                    break;
                case EnumActionRHSType.RestoreDbFromSnapshot:
                    // Restoring from a snapshot switches to master inside its generator and does
                    // not update prevDatabase.
                    GenerateScriptForRestoreDbFromSnapshot(sbScript, (extraProperties as DatabaseSnapshotRevertOptions));
                    break;
                case EnumActionRHSType.ResetSequence:
                    GenerateUseDatabase(sbScript, Trl, ref prevDatabase);
                    GenerateScriptForResetSequence(sbScript, (extraProperties as SequenceResetOptions));
                    break;
                case EnumActionRHSType.CheckDatabase:
                    // The database check names its database inside DBCC CHECKDB itself, so no USE
                    // is written and prevDatabase stays as it was.
                    GenerateScriptForCheckDatabase(sbScript, extraProperties as CheckDatabaseOptions);
                    break;
                case EnumActionRHSType.TruncateTable:
                    GenerateUseDatabase(sbScript, Trl, ref prevDatabase);
                    GenerateScriptForTableTruncate(sbScript);
                    break;
            }
            // The action's own notification is built after the generator ran, so it always follows
            // any related trails the generator added. Its text is the whole script, which may be
            // empty.
            NotificationInfo notifyInfo = new NotificationInfo(ObjectActivity.Generate, clonedTrl);
            notifyInfo.Append(sbScript.ToString());
            _notifyList.Add(notifyInfo);
            return _notifyList;
        }

        /// <summary>
        /// Generates script for check database
        /// </summary>
        /// <param name="script">the script container to which the generated script will be appended</param>
        /// <param name="options">the options for check database</param>
        private void GenerateScriptForCheckDatabase(StringBuilder script, CheckDatabaseOptions options)
        {
            // Without options the check runs with the defaults the database's options start with.
            options = options ?? new CheckDatabaseOptions(Trl.Connection);
            // The database name is the trail's Schema part. With SetSingleUser the CHECKDB is
            // wrapped between a switch to single-user mode before it and a switch back to
            // multi-user mode after it, so other sessions are shut out only for the check.
            string sCurrDatabase = Trl.Parser.Schema;
            //check if to set single mode
            if (options.SetSingleUser)
            {
                script.Append(ScriptUtils.GenerateSetSingleUserDatabaseAndGo(sCurrDatabase, ScriptOptions, false));
            }
            // The argument list is built as "DBCC CHECKDB ([db]", then ", NOINDEX", then the enum
            // name of any repair option other than NO_REPAIR, then a closing parenthesis. For
            // example, NoIndex with a repair option R gives DBCC CHECKDB ([db], NOINDEX, R).
            script.Append("DBCC CHECKDB (");
            script.Append(ScriptUtils.EncloseInSquareBrackets(sCurrDatabase));
            if (options.NoIndex)
            {
                script.Append(", NOINDEX");
            }
            if (options.RepairType != CheckDatabaseRepairTypes.NO_REPAIR)
            {
                script.Append(", " + options.RepairType.ToString());
            }

            script.Append(")");
            // CheckForWith decides whether a WITH clause is written at all. Each option inside
            // appends itself followed by a comma, so the last option written always leaves one
            // separator too many until it is trimmed below.
            if (options.CheckForWith())
            {
                script.Append(Environment.NewLine);
                script.Append("WITH");
                if (options.MessagingType != CheckDatabaseMessagingType.Default)
                {
                    script.AppendFormat(" {0},", options.MessagingType);
                }
                // EXTENDED_LOGICAL_CHECKS is written only when the server's major version is 10 or
                // higher. On older servers that option is left out while the rest of the clause is
                // kept.
                if (options.LogicalCheck && (Trl.Connection.Version.Major >= 10))
                {
                    script.Append(" EXTENDED_LOGICAL_CHECKS,");
                }
                if (options.PhysicalOnly)
                {
                    script.Append(" PHYSICAL_ONLY,");
                }
                //remove additional comma
                if (script[script.Length - 1] == ',')
                {
                    // Trims the trailing comma. For example, LogicalCheck and PhysicalOnly on
                    // major version 11 give "WITH EXTENDED_LOGICAL_CHECKS, PHYSICAL_ONLY,", which
                    // this turns into "WITH EXTENDED_LOGICAL_CHECKS, PHYSICAL_ONLY".
                    script.Remove(script.Length - 1, 1);
                }
            }
            ScriptUtils.AppendSemicolumnAndGo(script, ScriptOptions).AppendLine();
            // Multi-user mode is restored only when single-user mode was set, and only after the
            // CHECKDB statement has been terminated, which keeps the order single-user, check,
            // multi-user in the script.
            if (options.SetSingleUser)
            {
                script.Append(ScriptUtils.GenerateSetMultiUserDatabaseAndGo(sCurrDatabase, ScriptOptions));
            }
        }

        /// <summary>
        /// Generated the script for reset sequence function.
        /// </summary>
        /// <param name="script">Script container to generate script to.</param>
        /// <param name="sequenceResetOptions">Sequence reset options.</param>
        private void GenerateScriptForResetSequence(StringBuilder script, SequenceResetOptions sequenceResetOptions)
        {
            // The schema comes from Extra[1] and the sequence from DatabaseObject. Both are
            // bracket-quoted into ALTER SEQUENCE [schema].[sequence].
            string schemaName = Trl.Parser.Extra[1];
            string sequenceName = Trl.Parser.DatabaseObject;

            script.Append("ALTER SEQUENCE ");
            script.Append(ScriptUtils.EncloseInSquareBrackets(schemaName));
            script.Append(".");
            script.Append(ScriptUtils.EncloseInSquareBrackets(sequenceName));
            script.Append(" ");
            script.Append(Environment.NewLine);

            // ResetMode false means restart at ResetToNumber, so 100 gives RESTART WITH 100.
            // ResetMode true, or no options at all, gives a bare RESTART, which SQL Server applies
            // using the sequence's own start value.
            if (sequenceResetOptions != null)
            {
                if (!sequenceResetOptions.ResetMode)//reset to number
                {
                    script.Append("RESTART WITH " + sequenceResetOptions.ResetToNumber);
                }
                else//reset to default
                {
                    script.Append("RESTART");
                }
            }
            else//reset to default
            {
                script.Append("RESTART");
            }

            ScriptUtils.AppendSemicolumnAndGo(script, ScriptOptions).AppendLine();
        }

        /// <summary>
        /// Generates script for resetting resoure governor statistics.
        /// </summary>
        /// <param name="script">Script container to generate to.</param>
        private void GenerateScriptForResourceResetStatistics(StringBuilder script)
        {
            // After the reset statement, the server's resource pool status trail is added to the
            // notifications, ahead of the action's own entry.
            script.Append("ALTER RESOURCE GOVERNOR RESET STATISTICS");

            ScriptUtils.AppendGo(script, ScriptOptions);

            _notifyList.Add(new NotificationInfo(
                ObjectActivity.Generate,
            ResourcePoolStatusTrl.GetResourcePoolStatusTrl(Trl.Connection)));
        }

        /// <summary>
        /// Generates Use database script.
        /// </summary>
        /// <param name="script"></param>
        /// <param name="trl"></param>
        private void GenerateUseDatabase(StringBuilder script, ITrl trl, ref string prevDatabase)
        {
            // Decides by the action's own Trl, not by the trl argument. Every call within one
            // GetScript therefore targets the same database, Trl.Parser.Schema.
            bool isAzure = Quest.Toad.SqlServer.Common.Utils.IsAzure(Trl.Connection);
            if (!isAzure)
            {
                // Writes a change of database only when it differs from the one the previous
                // script left current, then records it. For example, two table actions on database
                // A in a row write USE once; a third action on database B writes a second USE and
                // sets prevDatabase to B.
                if (prevDatabase != Trl.Parser.Schema)
                {
                    prevDatabase = Trl.Parser.Schema;
                    ScriptUtils.GetScriptChangeDB(Trl.Parser.Schema, script, ScriptOptions);
                }
            }
            else
            {
                // On Azure no USE is written, but prevDatabase is still updated, so later calls
                // track the same state as they would on other servers.
                prevDatabase = Trl.Parser.Schema;
            }
        }

        /// <summary>
        /// Generates script for truncating table.
        /// </summary>
        /// <param name="script">Script container to generate to.</param>
        private void GenerateScriptForTableTruncate(StringBuilder script)
        {
            // The table is written as [Extra[1]].[DatabaseObject], with both parts bracket-quoted.
            // AppendSemicolumnAndGo then terminates the statement and its batch.
            script.Append(string.Format("TRUNCATE TABLE {0}.{1}",
                ScriptUtils.EncloseInSquareBrackets(Trl.Parser.Extra[1]),
                ScriptUtils.EncloseInSquareBrackets(Trl.Parser.DatabaseObject)));

            ScriptUtils.AppendSemicolumnAndGo(script, ScriptOptions).AppendLine();

            _notifyList.Add(new NotificationInfo(
                ObjectActivity.Generate,
                ResourcePoolStatusTrl.GetResourcePoolStatusTrl(Trl.Connection)));
        }

        /// <summary>
        /// generates script for enabling or disabling an index
        /// </summary>
        /// <param name="script">the script container to which the script will be appended</param>
        /// <param name="enableScript">true to enable, false to disable</param>
        /// <param name="options">options for index enabling</param>
        private void GenerateScriptForEnableDisableIndex(StringBuilder script, bool enableScript, IndexEnableOptions options, ref string prevDatabase)
        {
            bool isAzure = Quest.Toad.SqlServer.Common.Utils.IsAzure(Trl.Connection);
            // The name parts come from Extra[1] and Extra[2], and the index from DatabaseObject.
            // Each is written in brackets with any ']' doubled, so a name such as a]b becomes
            // [a]]b] and stays inside its brackets.
            string schemaName = Trl.Parser.Extra[2];
            string dbName = Trl.Parser.Extra[1];
            string objectName = Trl.Parser.DatabaseObject;
            // If the action's trail is not itself an IndexTrl, it is looked up through
            // IndexTrl.GetTrl with the same name parts. Later code can then read EnabledIndex,
            // IsViewIndex and IsClustered from it.
            IndexTrl indexTrl = Trl as IndexTrl;
            if (indexTrl == null)
            {
                indexTrl = IndexTrl.GetTrl(Trl.Connection, Trl.Parser.Schema, dbName, schemaName, objectName);
            }
            //the trls that will gets script
            TrlCollection indexesTrls = new TrlCollection{ indexTrl};
            // By default only this index is scripted. All indexes of its table or view are
            // scripted only when the requested state differs from this index's current one and the
            // options ask for the others. Enabling an already enabled index, for example, stays a
            // single statement.
            if ((enableScript != indexTrl.EnabledIndex)
                && (options != null) && options.EnableOtherIndexes)
            {
                string sLocation = string.Empty;
                //index trl
                if (indexTrl.IsViewIndex)
                {
                    // The sibling indexes are read from the INDEXES child of the view's or table's
                    // trail location, chosen by whether this index belongs to a view.
                    sLocation = ViewTrl.GetViewTrlLocation(Trl.Connection, Trl.Parser.Schema, dbName, schemaName);
                    ViewIndexesTrl viewIndexesTrl = new ViewIndexesTrl(sLocation + "/INDEXES", Trl.Connection);
                    indexesTrls = viewIndexesTrl.GetTrls();
                }
                else
                {
                    sLocation = TableTrl.GetTableTrlLocation(Trl.Connection, Trl.Parser.Schema, dbName, schemaName);
                    TableIndexesTrl tableIndexesTrl = new TableIndexesTrl(sLocation + "/INDEXES", Trl.Connection);
                    indexesTrls = tableIndexesTrl.GetTrls();
                }
                //sort so that clustered index will be the last when disabling and the first when enabling
                //(while it is disabled the table can't be read, so the others can't be rebuilt before it)
                indexesTrls.Sort((x, y) => enableScript ? SortIndexTrl(y, x) : SortIndexTrl(x, y));
            }
            // Each index gets its own statement in the sorted order: ALTER INDEX [name] ON
            // [Extra[1]].[Extra[2]], followed by REBUILD to enable or DISABLE to disable. In SQL
            // Server a disabled index is turned back on by rebuilding it. Every element must be an
            // IndexTrl, or the loop's cast throws.
            foreach (IndexTrl trl in indexesTrls)
            {
                // Called once per index, but it decides by the action's own Trl. At most the first
                // pass writes USE; later passes find prevDatabase already set.
                GenerateUseDatabase(script, trl, ref prevDatabase);
                string sEnableOrDisabScript = (enableScript) ? "REBUILD" : "DISABLE";
                script.AppendFormat("ALTER INDEX [{0}] ON [{1}].[{2}] {3};",
                                    trl.Parser.DatabaseObject.Replace("]", "]]"),
                                    dbName.Replace("]", "]]"),
                                    schemaName.Replace("]", "]]"),
                                    sEnableOrDisabScript);
                ScriptUtils.AppendGo(script, ScriptOptions);
                script.AppendLine();
            }
            {
                // After the statements, one notification is added for the owning view or table
                // trail rather than one per index. A single entry therefore covers every index
                // scripted above.
                ITrl notifyTrl = null;
                if (indexTrl.IsViewIndex)
                {
                    notifyTrl = ViewTrl.GetViewTrl(Trl.Connection, Trl.Parser.Schema, dbName, schemaName);
                }
                else
                {
                    notifyTrl = TableTrl.GetTableTrl(Trl.Connection, Trl.Parser.Schema, dbName, schemaName);
                }
                _notifyList.Add(new NotificationInfo(ObjectActivity.Generate, notifyTrl));
            }
        }

        /// <summary>
        /// Comparer for the index list. A trail that is not an IndexTrl counts as non-clustered, so
        /// it compares below the clustered index.
        /// </summary>
        private int SortIndexTrl(ITrl x, ITrl y)
        {
            // Orders by the clustered flag alone. false sorts before true, so ascending order puts
            // non-clustered indexes first and the clustered one last. Disabling uses this order,
            // and enabling swaps the arguments. Example: for a clustered CI and a non-clustered
            // IX, disabling scripts IX then CI, and enabling scripts CI then IX. Indexes with
            // equal flags compare as equal.
            IndexTrl indexTrlX = x as IndexTrl;
            IndexTrl indexTrlY = y as IndexTrl;
            bool xClustered = (indexTrlX != null) && indexTrlX.IsClustered;
            bool yClustered = (indexTrlY != null) && indexTrlY.IsClustered;
            return xClustered.CompareTo(yClustered);
        }

        /// <summary>
        /// Generates script for update statistics.
        /// </summary>
        /// <param name="script">Script container to generate to.</param>
        private void GenerateScriptForUpdateStatistics(StringBuilder script, TableStatisticsUpdateOptions options)
        {
            // The options the statistic's form offers (mode, NORECOMPUTE) go in its WITH clause.
            string sOptions = GetStatisticsUpdateOptions(options).TrimEnd();
            // The statistic is named as [Extra[1]].[Extra[3]] followed by [DatabaseObject]. The
            // options string has its trailing line break trimmed so the semicolon follows
            // directly, and an empty string leaves out the WITH line. Example: NoRecompute alone
            // gives the name line, then "WITH NORECOMPUTE;" on a new line.
            script.Append(
                string.Format("UPDATE STATISTICS {0}.{1} {2}{3};",
                              DoeUtils.EncloseInSquareBrackets(Trl.Parser.Extra[1]),
                              DoeUtils.EncloseInSquareBrackets(Trl.Parser.Extra[3]),
                              DoeUtils.EncloseInSquareBrackets(Trl.Parser.DatabaseObject),
                              sOptions.Length > 0 ? Environment.NewLine + "WITH " + sOptions : string.Empty));

            ScriptUtils.AppendGo(script, ScriptOptions);

            // Three notifications follow the statement, for the statistic's density, header and
            // histogram trails. All three are built from the same connection and name parts and
            // are listed ahead of the action's own entry.
            _notifyList.Add(new NotificationInfo(
                ObjectActivity.Generate,
                CurrentQueryOptimizationStatisticsDensityTrl.GetTrl(
                    Trl.Connection, Trl.Parser.Schema, Trl.Parser.Extra[1], Trl.Parser.Extra[3], Trl.Parser.DatabaseObject)));
            _notifyList.Add(new NotificationInfo(
                ObjectActivity.Generate,
                CurrentQueryOptimizationStatisticsHeaderTrl.GetTrl(
                    Trl.Connection, Trl.Parser.Schema, Trl.Parser.Extra[1], Trl.Parser.Extra[3], Trl.Parser.DatabaseObject)));
            _notifyList.Add(new NotificationInfo(
                ObjectActivity.Generate,
                CurrentQueryOptimizationStatisticsHistogramTrl.GetTrl(
                    Trl.Connection, Trl.Parser.Schema, Trl.Parser.Extra[1], Trl.Parser.Extra[3], Trl.Parser.DatabaseObject)));
        }

        /// <summary>
        /// Generates the script for resource governor disable
        /// </summary>
        /// <param name="script">a string buider to which the script is appended</param>
        private void GenerateScriptForResourceGovernorDisable(StringBuilder script)
        {
            // Disable statement; then the resource pool status trail is added to the
            // notifications, as with the enable and reset actions.
            script.Append("ALTER RESOURCE GOVERNOR DISABLE");
            ScriptUtils.AppendGo(script, ScriptOptions);
            _notifyList.Add(new NotificationInfo(
                ObjectActivity.Generate,
                ResourcePoolStatusTrl.GetResourcePoolStatusTrl(Trl.Connection)));
        }

        /// <summary>
        /// Generates the Resource Governor Enable script
        /// </summary>
        /// <param name="script">a string buider to which the script is appended</param>
        private void GenerateScriptForResourceGovernorEnable(StringBuilder script)
        {
            // Enabling is written as ALTER RESOURCE GOVERNOR RECONFIGURE. In SQL Server this
            // applies the pending configuration and enables the governor in one statement.
            script.Append("ALTER RESOURCE GOVERNOR RECONFIGURE");
            ScriptUtils.AppendGo(script, ScriptOptions);
            _notifyList.Add(new NotificationInfo(
                ObjectActivity.Generate,
                ResourcePoolStatusTrl.GetResourcePoolStatusTrl(Trl.Connection)));
        }

        /// <summary>
        /// Generates Enable or Disable Trigger
        /// </summary>
        /// <param name="script">the script container for genereting script</param>
        /// <param name="enable">true to enable, false for sisable </param>
        public void GenerateScriptForTrigger(StringBuilder script, bool enable)
        {
            // The statement is delegated to TriggerProperties in Alter mode, with only Enabled set
            // to True or False of its three-valued type. GetScript(null, null) returns the text
            // instead of writing into this builder.
            TriggerProperties triggerProperties = new TriggerProperties(Trl, EnumActionType.Alter);
            triggerProperties.Enabled = enable ? EnumBoolTriplicate.True: EnumBoolTriplicate.False;
            string componentScript = triggerProperties.GetScript(null, null);
            //if a trigger cant be altered then no script will be generated
            script.Append(componentScript);
            // A line break is appended only when text was generated, so an empty result adds
            // nothing to the script.
            if (componentScript.Length > 0)
            {
                script.AppendLine();
            }
        }

        /// <summary>
        /// Genertes scrip for CHECKTABLE action
        /// </summary>
        /// <param name="script"></param>
        public void GenerateScriptForCheckTable(StringBuilder script)
        {
            // The connection's scheme must be a TrlScheme. Each name part, Extra[1] and
            // DatabaseObject, is quoted only when the scheme reports that it needs quoting. The
            // parts are joined with a dot inside an N'' literal for DBCC CHECKTABLE, each passing
            // through DuplicateQuotas twice before being embedded.
            TrlScheme scheme = Trl.Connection.Scheme as TrlScheme;
            string tableName = (scheme.NeedsQuoteInSql(Trl.Connection, Trl.Parser.Extra[1])) ? scheme.Quote(Trl.Connection, Trl.Parser.Extra[1], true) : Trl.Parser.Extra[1];
            string viewName = (scheme.NeedsQuoteInSql(Trl.Connection, Trl.Parser.DatabaseObject)) ? scheme.Quote(Trl.Connection, Trl.Parser.DatabaseObject, true) : Trl.Parser.DatabaseObject;

            script.AppendFormat("DBCC CHECKTABLE(N'{0}.{1}') WITH NO_INFOMSGS;",
                DoeUtils.DuplicateQuotas(DoeUtils.DuplicateQuotas(tableName)),
                DoeUtils.DuplicateQuotas(DoeUtils.DuplicateQuotas(viewName)));

            ScriptUtils.AppendGo(script, ScriptOptions).AppendLine();
        }

        /// <summary>
        /// Getsthe value for SQL Mail
        /// </summary>
        /// <param name="trl">the trl</param>
        /// <returns></returns>        
        public static bool GetActionStatusForSQLMail(ITrl trl)
        {
            // Scans the server property rows for the one whose Name matches the script string of
            // the SQL Mail XPs option, and reports whether its RunValue is 1. The first match
            // decides; no match returns false.
            ServerPropertiesTrl trlSP = ServerPropertiesTrl.GetTrl(trl.Connection);
            string sName = string.Empty;
            foreach (FastRow row in trlSP.FastTable)
            {
                sName = DoeUtils.ReadSqlStringField(row, "Name");
                if (DoeUtils.CompareOrdinalStrings(sName, AttributeUtils.GetScriptString(EnumServerConfigureOptions.SQL_Mail_XPs), true) == 0)
                {
                    return DoeUtils.ReadSqlInt32Field(row, "RunValue").Equals(1);
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the SQLProfiler.
        /// </summary>
        public static bool RunSSSqlProfiler()
        {
            // Creates a runner and returns its Run result unchanged. Nothing here reads the action
            // type or the trail, which is why the method is static.
            SSSqlProfilerRunner runner = new SSSqlProfilerRunner();
            bool retval = runner.Run();
            return retval;
        }

        /// <summary>
        /// generates a script for rebuilding an index
        /// </summary>
        /// <param name="script">the script container to which the script scan be appended</param>
        private void GenerateScriptForTableIndexRebuild(StringBuilder script)
        {
            // Reads the PROPERTIES child at the index's trail location for its fill factor,
            // statistics recompute and lock settings. The name parts are Extra[1], Extra[2] and
            // DatabaseObject.
            string sLocation = IndexTrl.GetTrlLocation(Trl.Connection, Trl.Parser.Schema, Trl.Parser.Extra[1], Trl.Parser.Extra[2], Trl.Parser.DatabaseObject);
            IndexPropertiesTrl propertiesTrl = new IndexPropertiesTrl(sLocation + "/PROPERTIES", Trl.Connection);
            // The fill factor is read for both branches, but only the dbcc dbreindex form below
            // uses it, written as the globalized name of its EnumFillfactor value.
            EnumFillfactor fillFactor = (EnumFillfactor)propertiesTrl.FillFactor;
            // Major versions above 8 get ALTER INDEX ... REBUILD; version 8 and below fall through
            // to the dbcc dbreindex form after this block.
            if (Trl.Connection.Version.Major > 8) // For SS2005 & SS2008
            {
                script.AppendFormat("ALTER INDEX [{0}] ON [{1}].[{2}]", Trl.Parser.DatabaseObject.Replace("]", "]]"), Trl.Parser.Extra[1].Replace("]", "]]"), Trl.Parser.Extra[2].Replace("]", "]]"));
                script.AppendLine();
                string sRebuild = "REBUILD";
                // Only major version 10 adds PARTITION = ALL; other versions above 8 rebuild
                // without it.
                if (Trl.Connection.Version.Major == 10) // 2008 specific:
                {
                    sRebuild += " PARTITION = ALL ";
                }
                script.AppendLine(sRebuild);
                script.AppendLine("WITH (");
                // The WITH list keeps the index's current STATISTICS_NORECOMPUTE, ALLOW_ROW_LOCKS
                // and ALLOW_PAGE_LOCKS as read from its properties. PAD_INDEX, ONLINE and
                // SORT_IN_TEMPDB are always written OFF.
                script.AppendLine("PAD_INDEX = OFF, ");
                script.AppendLine("STATISTICS_NORECOMPUTE = " + (propertiesTrl.StatsNorecompute ? "ON" : "OFF") + ", ");
                script.AppendLine("ALLOW_ROW_LOCKS = " + (propertiesTrl.AllowRowLocks ? "ON" : "OFF") + ", ");
                script.AppendLine("ALLOW_PAGE_LOCKS = " + (propertiesTrl.AllowPageLocks ? "ON" : "OFF") + ", ");
                script.AppendLine("ONLINE = OFF, ");
                script.AppendLine("SORT_IN_TEMPDB = OFF ");
                script.AppendLine(")");
                ScriptUtils.AppendGoCommand(script, ScriptOptions);
                // Returning here keeps the two forms exclusive, so only one rebuild statement is
                // ever written per call.
                return;
            }
            // For SS2000
            script.AppendFormat("dbcc dbreindex({0}, {1}, {2})",
                DoeUtils.EncloseInScriptString(string.Format("{0}.{1}", DoeUtils.EncloseInSquareBrackets(Trl.Parser.Extra[1]), DoeUtils.EncloseInSquareBrackets(Trl.Parser.Extra[2]))),
                DoeUtils.EncloseInScriptString(Trl.Parser.DatabaseObject),
                DoeUtils.GetGlobalizedName(fillFactor));
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
        }

        /// <summary>
        /// generates a script for checking a file group without its indexes
        /// </summary>
        /// <param name="script">the script container to which the script scan be appended</param>
        private void GenerateScriptForFileGroupCheckDataOnly(StringBuilder script)
        {
            // NOINDEX skips the checks of nonclustered indexes, and NO_INFOMSGS suppresses
            // informational messages. The filegroup is the trail's DatabaseObject, passed as a
            // script string.
            script.AppendFormat("DBCC CHECKFILEGROUP({0}, NOINDEX) WITH NO_INFOMSGS", DoeUtils.EncloseInScriptString(Trl.Parser.DatabaseObject));
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
        }

        /// <summary>
        /// Generates script for enabling or disabling all constraints of a table.
        /// </summary>
        /// <param name="script">the script container to which the script scan be appended</param>
        /// <param name="enable">true for enable, false for disable</param>
        private void GenerateScriptForEnableAndDisableAllConstraints(StringBuilder script, bool enable)
        {
            ScriptOptions options = ScriptOptions;
            string sSchemaAndTable = string.Empty;
            // Schema Extra[1] and table DatabaseObject are bracket-quoted together after the ALTER
            // TABLE keyword. Disabling a table T in schema S, for example, gives ALTER TABLE
            // [S].[T] NOCHECK CONSTRAINT ALL.
            sSchemaAndTable = DoeUtils.EncloseInSquareBrackets(Trl.Parser.Extra[1], Trl.Parser.DatabaseObject);
            script.AppendBlank(ConstStrings.SqlKeyWord_ALTER_TABLE);
            script.AppendFormat("{0} {1} CONSTRAINT ALL", sSchemaAndTable, enable ? "CHECK" : "NOCHECK");
            ScriptUtils.AppendGoCommand(script, options);
        }

        /// <summary>
        /// generates a script for enabling and disabling constraint
        /// </summary>
        /// <param name="script">the script container to which the script scan be appended</param>
        /// <param name="enable">true for enable, false for disable</param>
        private void GenerateScriptForEnableAndDisableConstraint(StringBuilder script, bool enable)
        {
            ScriptOptions options = ScriptOptions;
            script.AppendBlank(ConstStrings.SqlKeyWord_ALTER_TABLE);
            // The table is [Extra[2]].[Extra[3]] and the constraint is DatabaseObject, with the
            // CHECK or NOCHECK clause on a new line. Because no WITH CHECK is written, enabling
            // does not validate existing rows.
            script.AppendFormat("{0} " + Environment.NewLine + "{1} CONSTRAINT {2}",
                                string.Format("{0}.{1}", DoeUtils.EncloseInSquareBrackets(Trl.Parser.Extra[2]), DoeUtils.EncloseInSquareBrackets(Trl.Parser.Extra[3])),
                                enable ? "CHECK" : "NOCHECK",
                                DoeUtils.EncloseInSquareBrackets(Trl.Parser.DatabaseObject));
            ScriptUtils.AppendGoCommand(script, options);
        }

        /// <summary>
        /// generates a script for checking a file group
        /// </summary>
        /// <param name="script">the script container to which the script scan be appended</param>
        private void GenerateScriptForFileGroupCheck(StringBuilder script)
        {
            // The same DBCC CHECKFILEGROUP as the data-only form but without NOINDEX, so the
            // filegroup's indexes are checked too.
            script.AppendFormat("DBCC CHECKFILEGROUP( {0} )WITH NO_INFOMSGS", DoeUtils.EncloseInScriptString(Trl.Parser.DatabaseObject));
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
        }

        /// <summary>
        /// generates a script for updating the statistics of a table index
        /// </summary>
        /// <param name="script">the script container to which the script scan be appended</param>
        /// <param name="options">statistics update options</param>
        private void GenerateScriptForTableIndexUpdateStatistics(StringBuilder script, TableStatisticsUpdateOptions options)
        {
            bool supported = true;
            // The name parts depend on the trail type. A TABLE-STATISTICS trail uses
            // Extra[2].Extra[3] as the table, and any other type uses Extra[1].Extra[2]. The
            // statistic or index name is DatabaseObject, in parentheses.
            if (Trl.Parser.Type == "TABLE-STATISTICS")
            {
                script.AppendFormat("UPDATE STATISTICS {0} ({1}) ",
                    string.Format("{0}.{1}", DoeUtils.EncloseInSquareBrackets(Trl.Parser.Extra[2]), DoeUtils.EncloseInSquareBrackets(Trl.Parser.Extra[3])),
                    DoeUtils.EncloseInSquareBrackets(Trl.Parser.DatabaseObject));
            }
            else
            {
                //columnstore indexes are not supported by UPDATE STATISTICS
                if (Trl.Parser.Type == "INDEX")
                {
                    // Only an INDEX trail that is itself an IndexTrl can be marked unsupported.
                    // IsColumnStore then turns the whole statement into comment lines.
                    IndexTrl indexTrl = Trl as IndexTrl;
                    if (indexTrl != null)
                    {
                        if (indexTrl.IsColumnStore)
                        {
                            supported = false;
                        }
                    }
                }
                // For a columnstore index the statement is still written but commented out, with its
                // WITH clause, so the script runs without error.
                if (!supported)
                {
                    script.AppendLine("-- Columnstore index does not supported in UPDATE STATISTICS clause");
                    script.Append("-- ");
                }
                script.AppendFormat("UPDATE STATISTICS {0} ({1}) ",
                    string.Format("{0}.{1}", DoeUtils.EncloseInSquareBrackets(Trl.Parser.Extra[1]), DoeUtils.EncloseInSquareBrackets(Trl.Parser.Extra[2])),
                    DoeUtils.EncloseInSquareBrackets(Trl.Parser.DatabaseObject));
            }
            // Uses the same WITH options as the standalone statistics action. When the statement
            // is commented out, the WITH line gets its own comment prefix so it does not run
            // either.
            string sParams = GetStatisticsUpdateOptions(options);
            if (sParams.Length > 0)
            {
                script.Append(Environment.NewLine + (supported ? "" : "-- ") + "WITH " + sParams);
            }
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
        }

        /// <summary>
        /// The WITH options of an update of statistics: the mode, then NORECOMPUTE; empty for none.
        /// </summary>
        private static string GetStatisticsUpdateOptions(TableStatisticsUpdateOptions options)
        {
            // The mode is compared by Name with the default and sample modes carried in the
            // options object. The default mode writes nothing. The sample mode writes its name,
            // Number and Unit name, so mode S with Number 30 and unit U gives "S 30 U". Any other
            // mode writes just its name.
            StringBuilder sbParams = new StringBuilder();
            if (options != null)
            {
                if (options.Mode.Name != options.DefaultMode.Name)
                {
                    if (options.Mode.Name == options.SampleMode.Name)
                    {
                        sbParams.AppendFormat("{0} {1} {2}", options.Mode.Name, options.Number, options.Unit.Name);
                    }
                    else
                    {
                        sbParams.AppendFormat("{0}", options.Mode.Name);
                    }
                }
                // NORECOMPUTE is preceded by ", " only if a mode was written, and it is added with
                // a line break, so callers receive a trailing newline.
                // GenerateScriptForUpdateStatistics trims it; the index form keeps it. Null
                // options give an empty string.
                if (options.NoRecompute)
                {
                    if (sbParams.Length > 0)
                    {
                        sbParams.Append(", ");
                    }
                    sbParams.AppendLine("NORECOMPUTE");
                }
            }
            return sbParams.ToString();
        }

        /// <summary>
        /// generates a script for checking a table index
        /// </summary>
        /// <param name="script">the script container to which the script scan be appended</param>
        private void GenerateScriptForTableIndexCheck(StringBuilder script)
        {
            int indexId;
            // The index's numeric id, read from its PROPERTIES child, is the second argument of
            // dbcc checktable. The check then covers that index of [Extra[1]].[Extra[2]] rather
            // than every index of the table.
            string sLocation = IndexTrl.GetTrlLocation(Trl.Connection, Trl.Parser.Schema, Trl.Parser.Extra[1], Trl.Parser.Extra[2], Trl.Parser.DatabaseObject);
            IndexPropertiesTrl propertiesTrl = new IndexPropertiesTrl(sLocation + "/PROPERTIES", Trl.Connection);
            indexId = propertiesTrl.IndexID;
            script.AppendFormat("dbcc checktable({0}, {1}) WITH NO_INFOMSGS",
                DoeUtils.EncloseInScriptString(string.Format("{0}.{1}", DoeUtils.EncloseInSquareBrackets(Trl.Parser.Extra[1]), DoeUtils.EncloseInSquareBrackets(Trl.Parser.Extra[2]))), indexId);
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
        }

        /// <summary>
        /// generates a script for table columns unbind from default
        /// </summary>
        /// <param name="script">the script container to which the script scan be appended</param>
        private void GenerateScriptForTableColumnUnbindFromDefault(StringBuilder script)
        {
            string schemaName, tableName, columnName;
            // A DefaultColumnChildTrl carries the table schema, table and column itself. Any other
            // trail is read through the parser as Extra[2], Extra[3] and DatabaseObject.
            DefaultColumnChildTrl trlColumnChild = Trl as DefaultColumnChildTrl;
            if (trlColumnChild != null)
            {
                schemaName = trlColumnChild.TableSchema;
                tableName = trlColumnChild.TableName;
                columnName = trlColumnChild.ColumnName;
            }
            else
            {
                schemaName = Trl.Parser.Extra[2];
                tableName = Trl.Parser.Extra[3];
                columnName = Trl.Parser.DatabaseObject;
            }
            // USE is written unconditionally because this path does not consult prevDatabase;
            // GetScript then sets prevDatabase to the same database. sp_unbindefault receives the
            // column as one 'schema.table.column' string with each part bracket-quoted.
            script.AppendFormat("USE {0}", DoeUtils.EncloseInSquareBrackets(Trl.Parser.Schema));
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
            script.AppendFormat("sp_unbindefault {0}",
                DoeUtils.EncloseInScriptString(string.Format("{0}.{1}.{2}", DoeUtils.EncloseInSquareBrackets(schemaName), DoeUtils.EncloseInSquareBrackets(tableName), DoeUtils.EncloseInSquareBrackets(columnName))));
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
        }

        /// <summary>
        /// generates a script for user defined data type unbind from default
        /// </summary>
        /// <param name="script">the script container to which the script scan be appended</param>
        private void GenerateScriptForUDDTUnbindFromDefault(StringBuilder script)
        {
            string schemaName, udtName;
            // The type's schema and name come from a DefaultTypeChildTrl when the trail is one,
            // otherwise from Extra[1] and DatabaseObject.
            DefaultTypeChildTrl trlDefaultTypeChild = Trl as DefaultTypeChildTrl;
            if (trlDefaultTypeChild != null)
            {
                schemaName = trlDefaultTypeChild.UserTypeSchema;
                udtName = trlDefaultTypeChild.UserType;
            }
            else
            {
                schemaName = Trl.Parser.Extra[1];
                udtName = Trl.Parser.DatabaseObject;
            }
            // Major versions above 8 get the schema-qualified [schema].[type]; version 8 and below
            // get only [type].
            string definition = (Trl.Connection.Version.Major > 8) ?
                                DoeUtils.EncloseInSquareBrackets(schemaName, udtName) : DoeUtils.EncloseInSquareBrackets(udtName);
            script.AppendFormat("USE {0}", DoeUtils.EncloseInSquareBrackets(Trl.Parser.Schema));
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
            script.Append("sp_unbindefault ").Append(DoeUtils.EncloseInScriptString(definition));
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
        }

        /// <summary>
        /// generates a script for generting compile dependencies for table
        /// </summary>
        /// <param name="script">the script container to which the script scan be appended</param>
        private void GenerateScriptForTableCompileDependencies(StringBuilder script)
        {
            // sp_recompile on the table [Extra[1]].[DatabaseObject] marks the stored procedures
            // and triggers that use it for recompilation on their next run. No other statement is
            // written.
            script.AppendFormat("exec sp_recompile {0}", DoeUtils.EncloseInScriptString(string.Format("{0}.{1}", DoeUtils.EncloseInSquareBrackets(Trl.Parser.Extra[1]), DoeUtils.EncloseInSquareBrackets(Trl.Parser.DatabaseObject))));
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
        }

        /// <summary>
        /// generates a script for table columns unbind from rule
        /// </summary>
        /// <param name="script">the script container to which the script scan be appended</param>
        private void GenerateScriptForTableColumnUnbindFromRule(StringBuilder script)
        {
            string tableSchemaName, tableName, columnName;
            // A RULE-COLUMN trail keeps the table schema and table in Extra[4] and Extra[5]. Any
            // other type reads them from Extra[2] and Extra[3]. The column is DatabaseObject in
            // both cases.
            if (Trl.Parser.Type == "RULE-COLUMN")
            {
                tableSchemaName = Trl.Parser.Extra[4];
                tableName = Trl.Parser.Extra[5];
                columnName = Trl.Parser.DatabaseObject;
            }
            else
            {
                tableSchemaName = Trl.Parser.Extra[2];
                tableName = Trl.Parser.Extra[3];
                columnName = Trl.Parser.DatabaseObject;
            }
            // As with unbinding a default, USE is written unconditionally. sp_unbindrule then gets
            // the bracket-quoted 'schema.table.column' string.
            script.AppendFormat("USE {0}", DoeUtils.EncloseInSquareBrackets(Trl.Parser.Schema));
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
            script.AppendFormat("sp_unbindrule {0}",
                DoeUtils.EncloseInScriptString(string.Format("{0}.{1}.{2}", DoeUtils.EncloseInSquareBrackets(tableSchemaName), DoeUtils.EncloseInSquareBrackets(tableName), DoeUtils.EncloseInSquareBrackets(columnName))));
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
        }

        /// <summary>
        /// generates a script for user defined data type unbind from rule
        /// </summary>
        /// <param name="script">the script container to which the script scan be appended</param>
        private void GenerateScriptForUDDTUnbindFromRule(StringBuilder script)
        {
            // Here the USE comes first, before the name is built. Major versions above 8 pass
            // [Extra[1]].[DatabaseObject]; older ones pass only [DatabaseObject].
            script.AppendFormat("USE {0}", DoeUtils.EncloseInSquareBrackets(Trl.Parser.Schema));
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
            string definition = (Trl.Connection.Version.Major > 8) ?
                                DoeUtils.EncloseInSquareBrackets(Trl.Parser.Extra[1], Trl.Parser.DatabaseObject) : DoeUtils.EncloseInSquareBrackets(Trl.Parser.DatabaseObject);
            script.Append("sp_unbindrule ").Append(DoeUtils.EncloseInScriptString(definition));
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
        }

        /// <summary>
        /// Generates a start job or stop job script
        /// </summary>
        /// <param name="script">the script container to which the script scan be appended</param>
        /// <param name="extraProperties">other job properties like StartingStep and TargetServer</param>
        /// <param name="startJob">true for start job, false for stop job</param>
        private void GenerateScriptForStartAndStopJob(StringBuilder script, JobStartOptions extraProperties, bool startJob)
        {
            // Trl.Parser.Schema holds the job id and is bracket-quoted into @job_id. The procedure
            // is called through msdb, so no USE is needed.
            script.AppendFormat("EXEC {0} @job_id = {1}", startJob ? "msdb..sp_start_job" : "msdb..sp_stop_job",
                ScriptUtils.EncloseInSquareBrackets(Trl.Parser.Schema));
            if (startJob && extraProperties != null)
            {
                // A VirtualChildTrl step or server is skipped, leaving sp_start_job to its own
                // defaults; other values are added by their Name. Both parameters are left out for
                // stop and when there are no options.
                if (!(extraProperties.StartingStep is VirtualChildTrl))
                {
                    script.AppendFormat("{0}, @step_name = {1}", Environment.NewLine, ScriptUtils.EncloseInSquareBrackets(extraProperties.StartingStep.Name));
                }
                if (!(extraProperties.TargetServer is VirtualChildTrl))
                {
                    script.AppendFormat("{0}, @server_name = {1}", Environment.NewLine, ScriptUtils.EncloseInSquareBrackets(extraProperties.TargetServer.Name));
                }
            }
            // Ends the batch and leaves two line breaks before whatever text the caller adds next.
            ScriptUtils.AppendGo(script, ScriptOptions);
            script.AppendLine();
            script.AppendLine();
        }

        /// <summary>
        /// Generates enable/disable job script
        /// </summary>
        /// <param name="sbScript">the script container to which the script scan be appended</param>
        /// <param name="enable">true for enable and false for disable</param>
        private void GenerateScriptForJobEnableDisable(StringBuilder sbScript, bool enable)
        {
            ITrl jobPropertyTrl = new JobPropertiesTrl(Trl.Location + "/PROPERTIES", Trl.Connection);
            
            // The update is guarded by a check on the job's current enabled flag. Enabling tests
            // for 0 and disabling tests for 1, so the job is updated only when its state differs.
            // The job id from Trl.Parser.Schema is a quoted literal in the condition and
            // bracket-quoted in the EXEC.
            sbScript.AppendFormat("IF ({0} = (SELECT [enabled] ", enable ? 0 : 1);
            sbScript.AppendLine("FROM msdb.dbo.sysjobs_view obj ");
            // The join to the newest step-0 row of sysjobhistory is an outer join. A job with no
            // history is therefore still found, and its enabled flag is read from sysjobs_view.
            sbScript.AppendLine("LEFT OUTER JOIN msdb.dbo.sysjobhistory jh ON (jh.job_id = obj.job_id) AND (step_id = 0) AND (jh.instance_id = (select max(instance_id)");
            sbScript.AppendFormat("FROM msdb.dbo.sysjobhistory ijh WHERE ijh.job_id = obj.job_id)) WHERE obj.job_id = '{0}'))", Trl.Parser.Schema);
            sbScript.AppendLine();
            sbScript.AppendLine("BEGIN");
            sbScript.AppendFormat("EXEC msdb..sp_update_job @job_id = {0}, @enabled = {1}", ScriptUtils.EncloseInSquareBrackets(Trl.Parser.Schema), enable ? 1 : 0);
            sbScript.AppendLine();
            sbScript.Append("END");
            ScriptUtils.AppendGo(sbScript, ScriptOptions);
            sbScript.AppendLine();
            sbScript.AppendLine();
        }

        /// <summary>
        /// Generates a sctipt for Rule column unbind
        /// </summary>
        /// <param name="script">the script container to which the script scan be appended</param>
        private void GenerateScriptForRuleColumnUnbind(StringBuilder script)
        {
            // Uses the named @objname parameter with fixed name parts Extra[4], Extra[5] and
            // DatabaseObject, each bracket-quoted inside one script string.
            script.AppendFormat("USE {0}", DoeUtils.EncloseInSquareBrackets(Trl.Parser.Schema));
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
            script.AppendFormat("sp_unbindrule @objname = {0}",
                DoeUtils.EncloseInScriptString(string.Format("{0}.{1}.{2}", DoeUtils.EncloseInSquareBrackets(Trl.Parser.Extra[4]),
                DoeUtils.EncloseInSquareBrackets(Trl.Parser.Extra[5]), DoeUtils.EncloseInSquareBrackets(Trl.Parser.DatabaseObject))));
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
        }

        /// <summary>
        /// Generates a script for rule datatype
        /// </summary>
        /// <param name="script">the script container to which the script scan be appended</param>
        private void GenerateScriptForRuleDatatypeUnbind(StringBuilder script)
        {
            script.AppendFormat("USE {0}", DoeUtils.EncloseInSquareBrackets(Trl.Parser.Schema));
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
            // Major versions below 9 pass only [DatabaseObject]; version 9 and above qualify it
            // with the schema from Extra[1]. This is the same split as the type-unbind paths that
            // test for above 8.
            script.AppendFormat("sp_unbindrule @objname = {0}",
                (Trl.Connection.Version.Major < 9) ?
                DoeUtils.EncloseInScriptString(DoeUtils.EncloseInSquareBrackets(Trl.Parser.DatabaseObject)) :
                DoeUtils.EncloseInScriptString(string.Format("{0}.{1}", DoeUtils.EncloseInSquareBrackets(Trl.Parser.Extra[1]), DoeUtils.EncloseInSquareBrackets(Trl.Parser.DatabaseObject))));
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
        }

        /// <summary>
        /// Generates script for enabling or disabling full-text indexing
        /// </summary>
        /// <param name="script">Script container to generate script to</param>
        /// <param name="Enable">true for enable and false for disable</param>
        private void GenerateScriptForFullTextIndexing(StringBuilder script, bool Enable)
        {
            // sp_fulltext_database works on the current database, which is why the USE precedes
            // it. The EXEC is wrapped in a FULLTEXTSERVICEPROPERTY test, so the script does
            // nothing when full-text search is not installed.
            string storedProcedureAction = Enable ? "enable" : "disable";
            script.AppendFormat("USE {0}", DoeUtils.EncloseInSquareBrackets(Trl.Parser.Schema));
            ScriptUtils.AppendGoCommand(script, ScriptOptions);

            script.Append("IF (1 = FULLTEXTSERVICEPROPERTY('IsFullTextInstalled'))");
            script.AppendLine();
            script.Append("begin");
            script.AppendLine();
            script.AppendFormat("EXEC [sp_fulltext_database] @action = '{0}'", storedProcedureAction);
            script.AppendLine();
            script.Append("end");

            ScriptUtils.AppendGoCommand(script, ScriptOptions);
        }

        /// <summary>
        /// generates script for enabling or disabling sql mail
        /// </summary>
        /// <param name="script"></param>
        /// <param name="mailEnable"></param>
        private void GenerateScriptForEnableAndDisableSQLMail(StringBuilder script, bool mailEnable)
        {
            // Sets the SQL Mail XPs option in master through sp_configure, and RECONFIGURE WITH
            // OVERRIDE applies the new value at once. false writes 1 and true writes 0; the call
            // in GetScript shows which action passes which flag.
            script.AppendFormat("EXEC [master].[sys].[sp_configure] @configname = N'SQL Mail XPs', @configvalue = {0}", mailEnable ? "0" : "1" );
            script.AppendLine();
            script.Append("RECONFIGURE WITH OVERRIDE");

            ScriptUtils.AppendGoCommand(script, ScriptOptions);
        }

        /// <summary>
        /// generates script for disabling or enabling an operator
        /// </summary>
        /// <param name="script"></param>
        /// <param name="enableOperator"></param>
        private void GenerateScriptForEnableAndDisableOperator(StringBuilder script, bool enableOperator)
        {
            // The operator name from Trl.Parser.Schema goes into a single-quoted literal with each
            // quote doubled, so a'b becomes 'a''b'. A null name gives an empty literal.
            script.AppendFormat("EXEC msdb..sp_update_operator @name = '{0}', @enabled = {1}", (Trl.Parser.Schema ?? string.Empty).Replace("'", "''"), enableOperator ? "1" : "0");
            script.AppendLine();
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
        }

        /// <summary>
        /// generates script for disabling or enabling an alert
        /// </summary>
        /// <param name="script"></param>
        /// <param name="enableAlert"></param>
        private void GenerateScriptForEnableAndDisableAlert(StringBuilder script, bool enableAlert)
        {
            // The alert name from Trl.Parser.Schema is passed bracket-quoted rather than as a
            // string literal. 1 enables the alert and 0 disables it.
            script.AppendFormat("EXEC msdb..sp_update_alert @name = {0}, @enabled = {1}", DoeUtils.EncloseInSquareBrackets(Trl.Parser.Schema), enableAlert ? "1" : "0");
            script.AppendLine();
            ScriptUtils.AppendGoCommand(script, ScriptOptions);
        }

        /// <summary>
        /// Generates script for creating, starting or stopping a Trace.
        /// </summary>
        /// <param name="sbScript">Script container to generate to</param>
        /// <param name="enumActionType">Type of action.</param>
        /// <param name="traceOptions">Trace startup options</param>
        private void GenerateScriptForCreateOrStartOrStopTrace(StringBuilder sbScript, EnumActionType enumActionType, TraceStartOptions traceOptions)
        {
            // The trail must be a TraceTrl, or this cast throws. The connection and script options
            // are taken once for all the branches below.
            TraceTrl trlTrace = (TraceTrl)Trl;
            IConnection iconnection = trlTrace.Connection;
            ScriptOptions options = ScriptOptions;
            TraceProperties traceProperties = null;
            // Create builds a new trace definition through TraceSqlObject at the trace list
            // location and writes its creation script first. The sp_trace_setstatus call at the
            // end then starts the new trace.
            if (enumActionType == EnumActionType.Create)
            {
                ServerPathesTrl trlPathes = ServerPathesTrl.GetTrl(ServerTrl.GetTrl(iconnection));
                TraceSqlObject traceCreator = new TraceSqlObject(TraceTrl.GetTrlLocation(iconnection, string.Empty), EnumActionType.Create);
                traceProperties = traceCreator.PropertiesTarget;
                if(traceOptions != null)
                {
                    // With options, the file size limit is MaximumFileSize, and the stop time is
                    // the local current time plus TraceLifeTime minutes. For example, a lifetime
                    // of 30 at 10:00 stops the trace at 10:30.
                    traceProperties.MaxFileSizeLimit = traceOptions.MaximumFileSize;
                    traceProperties.StopTime = DateTime.Now.AddMinutes(traceOptions.TraceLifeTime);
                }
                // A non-null Tag must be a DBObjectIDStruct. Its ObjectName and SchemaName are
                // copied into the new trace's process application name and process host name
                // properties.
                if (Tag != null)
                {
                    DBObjectIDStruct objID = (DBObjectIDStruct)Tag;
                    traceProperties.ProcessApplicationName = objID.ObjectName;
                    traceProperties.ProcessHostName = objID.SchemaName;
                }
                bool exists;
                // The trace file goes into the server's default data directory, under a unique
                // file name starting with QuestToad_.
                string path = ServerProperties.ServerProperties.GetServerDefaultPath(trlPathes, EnumServerPathes.DefaultDataDir, null, out exists);
                traceProperties.FileName = System.IO.Path.Combine(path, PathHelper.GenerateUniqueFilename("QuestToad_", null));
                traceCreator.GetScript(sbScript, options);
                sbScript.AppendLine();
            }
            SSSqlPlatforms platform = new SSSqlPlatforms(iconnection);
            DatabaseVersion version = iconnection.Version;
            TracePropertiesTrl propertiesTrl = null;
            // For start and stop, the existing trace's properties are loaded to learn whether it
            // is the server's default trace. Create never takes the default-trace branch below.
            if (enumActionType != EnumActionType.Create)
            {
                propertiesTrl = new TracePropertiesTrl(trlTrace.Location + @"/PROPERTIES", iconnection);
            }
            // The default trace is switched through the default trace enabled server option rather
            // than sp_trace_setstatus. The script saves the show advanced options run value via a
            // temp table into @RunValue and turns advanced options on if it was 0. It then sets
            // default trace enabled to 0 for stop or 1 for start, turns advanced options back off
            // if they were off, and returns.
            if ((propertiesTrl !=null) && (propertiesTrl.IsDefault))
            {
                string showAdvOptionsTempTable = "#ShowAdvOptions";
                //generate temp table
                ScriptUtils.GetScriptTempTable_Sp_Configure(sbScript, options, version, showAdvOptionsTempTable);
                sbScript.AppendLine().Append(ConstStrings.SqlKeyWord_INSERT_INTO).Append(ConstStrings.SqlDelimiter_Blank);
                sbScript.Append(showAdvOptionsTempTable).Append(ConstStrings.SqlDelimiter_Blank);
                //get show_advanced_options settings
                ScriptUtils.GetScriptSp_Configure(
                    sbScript, options, version, EnumServerConfigureOptions.show_advanced_options, null);
                sbScript.AppendLine();
                //here we declare variable
                string dataType = DataTypeClass2.DataTypeStandardList[EnumDataTypeStandard.int_].GlobalizedName;
                
                string variableName = "@RunValue";
                ScriptUtils.GetScriptDeclareVariable(sbScript, options, platform, variableName, dataType, null);
                // Assigns the run value captured in the temp table to the declared variable. This
                // has to happen before the temp table is dropped, because both IF blocks below
                // test the variable.
                sbScript.AppendLine().Append(ConstStrings.SqlKeyWord_SELECT_TOP).Append(ConstStrings.SqlDelimiter_Blank);
                sbScript.Append(ConstStrings.SqlConstValue_1).Append(ConstStrings.SqlDelimiter_Blank).Append(variableName);
                sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlDelimiter_Assignment).Append(ConstStrings.SqlDelimiter_Blank);
                sbScript.Append(ConstStrings.SqlSysColumnName_run_value).Append(ConstStrings.SqlDelimiter_Blank);
                sbScript.Append(ConstStrings.SqlKeyWord_FROM).Append(ConstStrings.SqlDelimiter_Blank).Append(showAdvOptionsTempTable);
                ScriptUtils.AppendSemicolumn(sbScript, options);
                sbScript.AppendLine();
                //drop temp table
                ScriptUtils.GetScripTempTable_Drop(sbScript, options, version, showAdvOptionsTempTable);
                //if advanced settings are hidden, show them
                sbScript.AppendLine().Append(ConstStrings.SqlKeyWord_IF).Append(ConstStrings.SqlDelimiter_Blank).Append(variableName);
                sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlDelimiter_Assignment).Append(ConstStrings.SqlDelimiter_Blank);
                sbScript.AppendLine(ConstStrings.SqlConstValue_0).AppendLine(ConstStrings.SqlKeyWord_BEGIN);
                ScriptUtils.GetScriptSp_Configure(
                    sbScript,
                    options,
                    version,
                    EnumServerConfigureOptions.show_advanced_options,
                    ConstStrings.SqlConstBit_True);
                sbScript.AppendLine().Append(ConstStrings.SqlKeyWord_RECONFIGURE_WITH_OVERRIDE);
                ScriptUtils.AppendSemicolumn(sbScript, options);
                sbScript.AppendLine().Append(ConstStrings.SqlKeyWord_END);
                sbScript.AppendLine();
                //enable or disable the default trace
                ScriptUtils.GetScriptSp_Configure(
                    sbScript,
                    options,
                    version,
                    EnumServerConfigureOptions.default_trace_enabled,
                    (enumActionType == EnumActionType.Drop) ? ConstStrings.SqlConstBit_False : ConstStrings.SqlConstBit_True);
                sbScript.AppendLine().Append(ConstStrings.SqlKeyWord_RECONFIGURE_WITH_OVERRIDE);
                ScriptUtils.AppendSemicolumn(sbScript, options);
                //if advanced settings were hidden, hide them again
                sbScript.AppendLine().Append(ConstStrings.SqlKeyWord_IF).Append(ConstStrings.SqlDelimiter_Blank).Append(variableName);
                sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SqlDelimiter_Assignment).Append(ConstStrings.SqlDelimiter_Blank);
                sbScript.AppendLine(ConstStrings.SqlConstValue_0).AppendLine(ConstStrings.SqlKeyWord_BEGIN);
                ScriptUtils.GetScriptSp_Configure(
                    sbScript,
                    options,
                    version,
                    EnumServerConfigureOptions.show_advanced_options,
                    ConstStrings.SqlConstBit_False);
                sbScript.AppendLine().Append(ConstStrings.SqlKeyWord_RECONFIGURE_WITH_OVERRIDE);
                ScriptUtils.AppendSemicolumn(sbScript, options);
                sbScript.AppendLine().Append(ConstStrings.SqlKeyWord_END);
                ScriptUtils.AppendGo(sbScript, options);
                return;
            }

            //Lets use SP which valid for all platforms.
            ScriptUtils.GetScriptExecSP(sbScript, options,
                ConstStrings.SysName_sp_trace_setstatus, null, "master");
            sbScript.Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SysNameParam_traceid).Append(ConstStrings.SqlDelimiter_Blank);
            sbScript.Append(ConstStrings.SqlDelimiter_Assignment).Append(ConstStrings.SqlDelimiter_Blank);
            // For an existing trace the status call targets the id in Trl.Parser.Schema; after
            // Create it targets the new trace's TraceId_ScriptString. The status is 0 for Drop
            // (TraceStop) and 1 otherwise.
            sbScript.Append(traceProperties == null ? Trl.Parser.Schema : traceProperties.TraceId_ScriptString);
            sbScript.Append(ConstStrings.SqlDelimiter_Comma).Append(ConstStrings.SqlDelimiter_Blank).Append(ConstStrings.SysNameParam_status);
            sbScript.Append(ConstStrings.SqlDelimiter_Assignment).Append(ConstStrings.SqlDelimiter_Blank);
            sbScript.Append((enumActionType != EnumActionType.Drop) ? ConstStrings.SqlConstValue_1 : ConstStrings.SqlConstValue_0);
            ScriptUtils.AppendSemicolumnAndGo(sbScript, options);
        }

        /// <summary>
        /// Generates script for restoring database from snapshot.
        /// </summary>
        /// <param name="sbScript">Script container to generate script into.</param>
        /// <param name="options">Options for database snapshot revert.</param>
        private void GenerateScriptForRestoreDbFromSnapshot(StringBuilder sbScript, DatabaseSnapshotRevertOptions options)
        {
            // USE master is written first, so this session is not using the database being
            // reverted. Turning off UseStatementEnabled afterwards stops the drop and restore
            // scripts built with these options from switching databases again.
            ScriptOptions scriptOptions = ScriptOptions;
            //switch to the master database
            ScriptUtils.GetScriptChangeDB("master", sbScript, scriptOptions);
            scriptOptions.UseStatementEnabled = false;
            //revert the database
            DatabaseTrl trl = (DatabaseTrl)Trl;
            IConnection iconnection = trl.Connection;
            DatabaseListTrl listTrl = DatabaseListTrl.GetDatabaseListTrl(iconnection);
            TrlParser databaseParser = new TrlParser(trl);
            DatabasePropertiesTrl propertiesTrl = new DatabasePropertiesTrl(databaseParser.Trl + ConstStrings.SqlDelimiter_Slash + "PROPERTIES", iconnection);
            string origDbName = propertiesTrl.SnapshotOriginalDatabaseName;
            DatabaseSnapshotsTrl snapshotsTrl = DatabaseSnapshotsTrl.GetTrl(iconnection, origDbName);
            string sSnapshotName = trl.Parser.Schema;
            if ((options != null) && options.DropOtherSnapshots)
            {
                // Joins the server's database list with the original database's snapshots by name,
                // excluding the snapshot being restored, so only the other snapshots' database
                // rows are selected. The join keys are typed as object, but string equality still
                // compares their text.
                var joined = from FastRow fastRow in listTrl.FastTable.Rows
                             join FastRow fastRowSnapshot in snapshotsTrl.GetFastTableFilteredOnClient(fastRowSnapshotPar => (string)fastRowSnapshotPar[ConstStrings.SqlTrlColumnName_Name] != sSnapshotName)
                                 on (object)(string)fastRow[ConstStrings.SqlTrlColumnName_Name]
                                 equals (object)fastRowSnapshot[ConstStrings.SqlTrlColumnName_Name]
                             select fastRow;
                DatabaseDropOptions dropOptions = new DatabaseDropOptions(EnumDropOrRenameState.Drop);
                dropOptions.CloseConnections = true;
                dropOptions.IsSnapshot = true;
                dropOptions.ScriptOptions = scriptOptions;
                // Each snapshot is dropped as a snapshot (no SINGLE_USER, which a snapshot
                // refuses), using the same ScriptOptions with USE turned off.
                foreach (FastRow row in joined)
                {
                    //drop the selected snapshot
                    ITrlDrop dropTrl = DatabaseListTrl.CreateTrl(row, iconnection, false) as ITrlDrop;
                    // Each selected row becomes a database trail, and its drop script, with
                    // connections closed, is written on its own line.
                    sbScript.AppendLine(dropTrl.GetDropSql(dropOptions));
                }
            }
            if ((options != null) && options.CloseConnections)
            {
                // The cursor walks every session whose dbid is the original database and kills
                // each one. @sess_id holds the session id as nvarchar, and the batch separator
                // from the settings ends the block.
                sbScript.AppendLine("DECLARE @sess_id nvarchar(10);");
                sbScript.AppendFormat("DECLARE records CURSOR LOCAL FOR SELECT spid FROM sys.sysprocesses WHERE dbid = db_id({0}); ", DoeUtils.EncloseInScriptString(origDbName)).AppendLine();
                sbScript.AppendLine("OPEN records; ");
                sbScript.AppendLine("FETCH NEXT FROM records into @sess_id;");
                sbScript.AppendLine("WHILE @@FETCH_STATUS = 0");
                sbScript.AppendLine("BEGIN");
                sbScript.AppendLine("  PRINT @sess_id;");
                // @sess_id holds the session id as a string, so it can be concatenated into the
                // dynamic kill statement. kill cannot take a variable directly.
                sbScript.AppendLine("  EXEC (N'kill ' + @sess_id);");
                sbScript.AppendLine("  FETCH NEXT FROM records INTO @sess_id;");
                sbScript.AppendLine("END;");
                sbScript.AppendLine(SqlServerSettings.Instance.BatchSeparator);
            }
            // The revert comes last, after any drops and kills. SQL Server reverts from a snapshot
            // only when that snapshot is the database's sole snapshot and no other session is
            // using the database, which the optional steps above prepare.
            RestoreDatabaseProperties.GetScript_FromSnapshot(origDbName, sbScript, scriptOptions, sSnapshotName);
            sbScript.AppendLine();
        }
    }
}
