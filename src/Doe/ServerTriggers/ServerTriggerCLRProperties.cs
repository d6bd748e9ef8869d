/*
 * Holds one CLR trigger's loaded state and turns it into a CREATE TRIGGER script. Initialize
 * creates the data object with an ID taken from the location. DefineTrlsToLoad picks the
 * properties and events lists for a server or a database trigger, GetTrl builds one list reader
 * per flag, and LoadTrl copies each reader's results into that shared data object. GetScript reads
 * only the data object, so the script reflects the last loaded or edited values. Whether the
 * trigger is a database trigger is decided from the location while loading and from the ObjectID
 * type while scripting.
 */
using System;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Trl.DatabaseTriggers;
using Quest.Toad.SqlServer.Trl.ServerTriggers;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Doe.ServerTriggers
{
    /// <summary>
    /// A CLR (assembly) server or database trigger: loads its properties and events from the
    /// server and scripts it as CREATE TRIGGER ... AS EXTERNAL NAME. The lists are read without a
    /// workflow.
    /// </summary>
    public sealed class ServerTriggerCLRProperties : BaseSqlObject<ServerTriggerCLRPropertiesData>
    {
        /// <summary>
        /// Flags of the lists this object can load; None means load nothing.
        /// </summary>
        [Flags]
        public enum EnumTrls
        {
            /// <summary>
            /// Each list is its own bit, so DefineTrlsToLoad can combine the two a trigger needs.
            /// GetTrl and LoadTrl match single flags only, so a combined value gives no reader and
            /// no change.
            /// </summary>
            None = 0,
            ServerTriggerProperties = 0x01,
            ServerTriggerEvents = 0x02,
            DatabaseTriggerProperties = 0x04,
            DatabaseTriggerEvents = 0x08
        }

        /// <summary>
        /// Compared with the type that TrlParser reads from the location; any other type is handled
        /// as a server trigger.
        /// </summary>
        private const string DatabaseTriggerType = "DATABASE-TRIGGER";

        /// <summary>
        /// Only reported through IsDatabaseTrigger; loading decides from the location and scripting
        /// from the ObjectID type.
        /// </summary>
        private readonly bool _bIsDatabaseTrigger;

        /// <summary>
        /// The location is the trigger's: for a server trigger Schema is its name, for a database
        /// trigger Schema is the database and DatabaseObject the trigger.
        /// </summary>
        public ServerTriggerCLRProperties(string sLocation, EnumActionType actionType, IConnection iconnection, bool bBackground, bool bIsDatabaseTrigger)
            : base(null, sLocation, actionType, iconnection, bBackground)
        {
            _bIsDatabaseTrigger = bIsDatabaseTrigger;
        }

        /// <summary>
        /// The loaded trigger data; renaming changes its ObjectID before scripting.
        /// </summary>
        public ServerTriggerCLRPropertiesData ServerTriggerCLRPropertiesDataTarget
        {
            get { return PropertiesTarget; }
        }

        public bool IsDatabaseTrigger
        {
            get { return _bIsDatabaseTrigger; }
        }

        /// <summary>
        /// Known from the location, since Initialize runs before the constructor body.
        /// </summary>
        private bool IsDatabaseTriggerLocation
        {
            // The location is parsed again on every read.
            get { return new TrlParser(BaseLocation).Type == DatabaseTriggerType; }
        }

        protected override Enum Initialize(IConnection iconnection, EnumStates enumStatesToLoad, bool bBackground)
        {
            // The base runs first, and the data is created only if it left PropertiesTarget empty,
            // so an existing data object is kept.
            Enum enumResult = base.Initialize(iconnection, enumStatesToLoad, bBackground);
            if (PropertiesTarget == null)
            {
                TrlParser parser = new TrlParser(BaseLocation);
                ServerTriggerCLRPropertiesData data = new ServerTriggerCLRPropertiesData();
                data.SSPlatforms = new SSSqlPlatforms(iconnection);
                // For a database trigger the trigger name goes first and the database third. For
                // example, Schema Sales and DatabaseObject trg1 give trigger trg1 in database
                // Sales. A server trigger carries only its name.
                data.ObjectID = IsDatabaseTriggerLocation
                    ? new DBObjectIDStruct(parser.DatabaseObject, null, parser.Schema, ToadObjectType.DatabaseTrigger)
                    : new DBObjectIDStruct(parser.Schema, null, null, ToadObjectType.ServerTrigger);
                PropertiesTarget = data;
            }
            return enumResult;
        }

        protected override Enum DefineTrlsToLoad(EnumStates enumStates, IConnection iconnection)
        {
            EnumTrls trls = EnumTrls.None;
            // Any requested state loads both lists of the matching kind, for example
            // DatabaseTriggerProperties | DatabaseTriggerEvents (0x0C) for a database trigger;
            // None loads nothing.
            if (enumStates != EnumStates.None)
            {
                trls = IsDatabaseTriggerLocation
                    ? EnumTrls.DatabaseTriggerProperties | EnumTrls.DatabaseTriggerEvents
                    : EnumTrls.ServerTriggerProperties | EnumTrls.ServerTriggerEvents;
            }
            return trls;
        }

        protected override BaseSqlTrl GetTrl(Enum enumTrls, IConnection iconnection)
        {
            BaseSqlTrl baseSqlTrl = null;
            // Once disposed, no reader is built and null is returned.
            if (IsDisposed)
            {
                return baseSqlTrl;
            }
            switch ((EnumTrls)enumTrls)
            {
                case EnumTrls.ServerTriggerProperties:
                    // Each list is read from a sub-location of the trigger's own location, either
                    // PROPERTIES or DDLTRIGGEREVENTS.
                    baseSqlTrl = new ServerTriggerPropertiesTrl(BaseLocation + "/PROPERTIES", iconnection);
                    break;
                case EnumTrls.ServerTriggerEvents:
                    baseSqlTrl = new ServerTriggerEventsTrl(BaseLocation + "/DDLTRIGGEREVENTS", iconnection);
                    break;
                case EnumTrls.DatabaseTriggerProperties:
                    baseSqlTrl = new DatabaseTriggerPropertiesTrl(BaseLocation + "/PROPERTIES", iconnection);
                    break;
                case EnumTrls.DatabaseTriggerEvents:
                    baseSqlTrl = new DatabaseTriggerEventsTrl(BaseLocation + "/DDLTRIGGEREVENTS", iconnection);
                    break;
            }
            return baseSqlTrl;
        }

        protected override void LoadTrl(Enum enumTrls, BaseSqlTrl baseSqlTrl)
        {
            // A null reader, as GetTrl returns when disposed, leaves the data unchanged.
            if (IsDisposed || baseSqlTrl == null)
            {
                return;
            }
            // Each list writes only its own fields of the same data object, so the properties and
            // events lists can arrive in either order.
            ServerTriggerCLRPropertiesData data = PropertiesTarget;
            switch ((EnumTrls)enumTrls)
            {
                case EnumTrls.ServerTriggerProperties:
                    {
                        ServerTriggerPropertiesTrl trl = (ServerTriggerPropertiesTrl)baseSqlTrl;
                        data.AssemblyName = trl.AssemblyName;
                        data.ClassName = trl.ClassName;
                        data.MethodName = trl.MethodName;
                        data.ExecutionContext = trl.ExecutionContext;
                        data.ExecutionContextPrincipal = trl.ExecutionContextPrincipal;
                        data.Enabled = trl.Enabled;
                    }
                    break;
                case EnumTrls.DatabaseTriggerProperties:
                    {
                        DatabaseTriggerPropertiesTrl trl = (DatabaseTriggerPropertiesTrl)baseSqlTrl;
                        data.AssemblyName = trl.AssemblyName;
                        data.ClassName = trl.ClassName;
                        data.MethodName = trl.MethodName;
                        data.ExecutionContext = trl.ExecutionContext;
                        data.ExecutionContextPrincipal = trl.ExecutionContextPrincipal;
                        data.Enabled = trl.Enabled;
                    }
                    break;
                case EnumTrls.ServerTriggerEvents:
                    // The events list is replaced, not merged with earlier events.
                    data.Events = ((ServerTriggerEventsTrl)baseSqlTrl).TriggerEventsList;
                    break;
                case EnumTrls.DatabaseTriggerEvents:
                    data.Events = ((DatabaseTriggerEventsTrl)baseSqlTrl).TriggerEventsList;
                    break;
            }
        }

        /// <summary>
        /// CREATE TRIGGER [name] ON ALL SERVER | DATABASE [WITH EXECUTE AS ...] FOR events AS
        /// EXTERNAL NAME [assembly].[class].[method], followed by DISABLE TRIGGER when the trigger
        /// is disabled.
        /// </summary>
        public override void GetScript(StringBuilder sbScript, ScriptOptions scriptOptions)
        {
            // Appends nothing when there is no data object.
            if (IsDisposed || PropertiesTarget == null)
            {
                return;
            }
            ServerTriggerCLRPropertiesData data = PropertiesTarget;
            DBObjectIDStruct objectID = data.ObjectID;
            // Taken from the ObjectID, so it follows whatever Initialize derived from the
            // location.
            bool bIsDatabaseTrigger = objectID.ObjectType == ToadObjectType.DatabaseTrigger;
            string sOnClause = bIsDatabaseTrigger ? ConstStrings.SqlKeyWord_DATABASE : ConstStrings.SqlKeyWord_ALL_SERVER;

            // No USE switch is written on Azure. Elsewhere a database trigger switches to its own
            // database and a server trigger switches to master.
            if (scriptOptions.UseStatementEnabled && !data.SSPlatforms.IsAzure)
            {
                ScriptUtils.GetScriptChangeDB(bIsDatabaseTrigger ? objectID.DatabaseName : "master", sbScript, scriptOptions);
            }

            if (scriptOptions.CheckForExistenceEnabled)
            {
                sbScript.Append("IF NOT EXISTS ");
                // Writes IF NOT EXISTS followed by the parenthesized query from GetIfExistsClause,
                // then ends the line, so the CREATE below runs only when no trigger of that name
                // exists.
                GetIfExistsClause(sbScript, objectID, DatabaseVersionVal).AppendLine();
            }

            sbScript.Append(ConstStrings.SqlKeyWord_CREATE).Append(ConstStrings.SqlDelimiter_Blank);
            sbScript.Append(ConstStrings.SqlKeyWord_TRIGGER).Append(ConstStrings.SqlDelimiter_Blank);
            // The name comes from the ObjectID, so a rename made there appears here and in DISABLE
            // TRIGGER.
            sbScript.AppendLine(DoeUtils.EncloseInSquareBrackets(objectID.ObjectName));
            sbScript.Append(ConstStrings.SqlKeyWord_ON).Append(ConstStrings.SqlDelimiter_Blank).AppendLine(sOnClause);

            // CALLER is the default context and needs no clause.
            if (data.ExecutionContext != 1)
            {
                sbScript.Append(ConstStrings.SqlKeyWord_WITH).Append(ConstStrings.SqlDelimiter_Blank);
                // The value 2 takes the owner form, which needs no principal.
                if (data.ExecutionContext == 2)
                    ScriptUtils.GetScriptExecAs(sbScript, scriptOptions, DatabaseVersionVal, EnumExecuteAsType.Owner, null);
                else
                    ScriptUtils.GetScriptExecAs(sbScript, scriptOptions, DatabaseVersionVal, EnumExecuteAsType.Caller, data.ExecutionContextPrincipal);
                sbScript.AppendLine();
            }

            sbScript.Append(ConstStrings.SqlKeyWord_FOR).Append(ConstStrings.SqlDelimiter_Blank);
            // The events are joined with a comma and a blank; for example, two events A and B give
            // FOR A, B.
            sbScript.AppendLine(string.Join(ConstStrings.SqlDelimiter_Comma + ConstStrings.SqlDelimiter_Blank, data.Events.ToArray()));
            sbScript.Append(ConstStrings.SqlKeyWord_AS).Append(ConstStrings.SqlDelimiter_Blank);
            sbScript.Append(ConstStrings.SqlKeyWord_EXTERNAL_NAME).Append(ConstStrings.SqlDelimiter_Blank);
            // Every part is bracketed on its own; for example, assembly Asm, class Cls and method
            // Run give [Asm].[Cls].[Run].
            sbScript.Append(DoeUtils.EncloseInSquareBrackets(data.AssemblyName)).Append(".");
            sbScript.Append(DoeUtils.EncloseInSquareBrackets(data.ClassName)).Append(".");
            sbScript.Append(DoeUtils.EncloseInSquareBrackets(data.MethodName));
            ScriptUtils.AppendSemicolumnAndGo(sbScript, scriptOptions);

            // The state is not part of CREATE TRIGGER.
            if (!data.Enabled)
            {
                // Starts on a new line after the CREATE statement's terminator and reuses the same
                // ON clause.
                sbScript.AppendLine().Append(ConstStrings.SqlKeyWord_DISABLE).Append(ConstStrings.SqlDelimiter_Blank);
                sbScript.Append(ConstStrings.SqlKeyWord_TRIGGER).Append(ConstStrings.SqlDelimiter_Blank);
                sbScript.Append(DoeUtils.EncloseInSquareBrackets(objectID.ObjectName)).Append(ConstStrings.SqlDelimiter_Blank);
                sbScript.Append(ConstStrings.SqlKeyWord_ON).Append(ConstStrings.SqlDelimiter_Blank).Append(sOnClause);
                ScriptUtils.AppendSemicolumnAndGo(sbScript, scriptOptions);
            }
        }

        /// <summary>
        /// The inner part of IF [NOT] EXISTS for the trigger: its row in sys.triggers (database
        /// trigger) or sys.server_triggers (server trigger).
        /// </summary>
        public static StringBuilder GetIfExistsClause(StringBuilder sb, DBObjectIDStruct objectID, DatabaseVersion databaseVersion)
        {
            // The parentheses are included, so a caller only prepends IF EXISTS or IF NOT EXISTS.
            sb.Append(ConstStrings.SqlDelimiter_RoundOpen);
            sb.Append(ConstStrings.SELECT_ASTERISK_FROM).Append(ConstStrings.SqlDelimiter_Blank);
            // parent_class = 0 limits sys.triggers to triggers on the database itself and leaves
            // out table and view triggers.
            if (objectID.ObjectType == ToadObjectType.DatabaseTrigger)
                sb.Append("sys.triggers WHERE parent_class = 0 AND name = ");
            else
                sb.Append("sys.server_triggers WHERE name = ");
            sb.Append(DoeUtils.EncloseInScriptString(objectID.ObjectName));
            sb.Append(ConstStrings.SqlDelimiter_RoundClose);
            return sb;
        }
    }
}
