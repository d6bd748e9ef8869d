/*
 * Builds a query object that reports, and acts on, the state of a named server service. Two lazily
 * built static tables map each service state and each control action to the script string taken
 * from its enum value's attribute. The GetTrl overloads hand a creation delegate to a shared
 * helper, and that delegate captures the action and the service name. The constructor turns the
 * action into its script string and binds it, with the service name, as query parameters. Init
 * must run before any instance is built, because the constructor assigns the static query that
 * Init creates.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Norlera;
using Quest.FastData;
using Quest.Toad.SqlServer.Trl;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Torritix.Common.Attributes;
using Quest.Toad.SqlServer.Doe.Common.CustomTrlParser;

namespace Quest.Toad.SqlServer.Trl.ServerProperties
{
    public sealed class SQLServiceStateTrl : SqlTrl, IBaseTrlCreator<SQLServiceStateTrl>
    {
        /// <summary>
        /// Null until Init runs; every instance shares it.
        /// </summary>
        static private Sql _sqlServiceStatePropsSql;
        static private Dictionary<EnumServiceState, string> s_dicServiceStates = null;
        static private Dictionary<EnumServiceControlActions, string> s_dicServiceControlActions = null;

        static public Dictionary<EnumServiceState, string> ServiceStates
        {
            get
            {
                // Built on first access and then reused; there is one entry per enum value, and
                // the capacity equals the number of values.
                if (s_dicServiceStates == null)
                {
                    EnumServiceState[] arrEnumServiceStates = (EnumServiceState[])Enum.GetValues(typeof(EnumServiceState));
                    s_dicServiceStates = new Dictionary<EnumServiceState, string>(arrEnumServiceStates.Length);

                    foreach (EnumServiceState enumServiceState in arrEnumServiceStates)
                    {
                        s_dicServiceStates.Add(enumServiceState, AttributeUtils.GetScriptString(enumServiceState));
                    }
                }
                return s_dicServiceStates;
            }
        }
        static public Dictionary<EnumServiceControlActions, string> ServiceControlActions
        {
            get
            {
                // Uses the same lazy pattern as ServiceStates, here for the control actions.
                if (s_dicServiceControlActions == null)
                {
                    EnumServiceControlActions[] arrEnumServiceControlActions = (EnumServiceControlActions[])Enum.GetValues(typeof(EnumServiceControlActions));
                    s_dicServiceControlActions = new Dictionary<EnumServiceControlActions, string>(arrEnumServiceControlActions.Length);

                    foreach (EnumServiceControlActions enumServiceControlAction in arrEnumServiceControlActions)
                    {
                        s_dicServiceControlActions.Add(enumServiceControlAction, AttributeUtils.GetScriptString(enumServiceControlAction));
                    }
                }
                return s_dicServiceControlActions;
            }
        }

        /// <summary>
        /// With Old Connection
        /// </summary>
        /// <returns></returns>
        static public SQLServiceStateTrl GetTrl(IConnection iconnection, EnumServiceControlActions enumServiceControlActions, string sServiceName)
        {
            // The parser comes from the connection, and its type is set to SERVER before it is
            // wrapped for the independent-object lookup.
            TrlParser _trlParser = TrlHelper.GetParser(iconnection);
            _trlParser.Type = "SERVER";

            // The action and service name are passed on to the creation delegate.
            SQLServiceStateTrl _trlResult = SQLServiceStateTrl.GetTrl(new IndependentObjectTrlParser(_trlParser), iconnection, enumServiceControlActions, sServiceName);

            return _trlResult;
        }

        /// <summary>
        /// With New Connection
        /// </summary>
        static public SQLServiceStateTrl GetTrl(ObjectTrlParser objectTrlParser, IConnection iconnection, EnumServiceControlActions enumServiceControlActions, string sServiceName)
        {
            // The helper passes only the location and the connection to the delegate, so the
            // action and service name reach the new instance through the anonymous method's
            // captured variables.
            return TrlHelperWTrlType<SQLServiceStateTrl>.GetIndependentObjectTrl(
                    objectTrlParser,
                    iconnection,
                    Quest.Toad.Db.ToadObjectType.SQLServiceState,
                    new TrlHelperWTrlType<SQLServiceStateTrl>.BaseTrlCreateDelegate(delegate(string sTrlURI, IConnection iconn) { return SQLServiceStateTrl.CreateTrl(sTrlURI, iconn, enumServiceControlActions, sServiceName); })
                    );
        }
        /// <summary>
        /// This overload likewise passes the action and service name arguments on.
        /// </summary>
        static public SQLServiceStateTrl GetTrl(ITrl baseTrl, EnumServiceControlActions enumServiceControlActions, string sServiceName)
        {
            return TrlHelperWTrlType<SQLServiceStateTrl>.GetIndependentObjectTrl(
                    baseTrl,
                    Quest.Toad.Db.ToadObjectType.SQLServiceState,
                    new TrlHelperWTrlType<SQLServiceStateTrl>.BaseTrlCreateDelegate(delegate(string sTrlURI, IConnection iconn) { return SQLServiceStateTrl.CreateTrl(sTrlURI, iconn, enumServiceControlActions, sServiceName); })
                    );
        }

        static private SQLServiceStateTrl CreateTrl(string sURI, IConnection iconnection, EnumServiceControlActions enumServiceControlActions, string sServiceName)
        {
            // Each instance's location is the helper's location with "/ServiceInfo" appended.
            SQLServiceStateTrl columnListTrl = new SQLServiceStateTrl(
                sURI + @"/ServiceInfo",
                iconnection, enumServiceControlActions, sServiceName);

            return columnListTrl;
        }

        static public string GetTrlLocation(ObjectTrlParser objectTrlParser, IConnection iconnection, Quest.Toad.Db.ToadObjectType enumDBObjectType)
        {
            // Computes the location string only; no query object is created.
            IndependentObjectTrlParser _idObjTrlParser = new IndependentObjectTrlParser(objectTrlParser, enumDBObjectType, typeof(SQLServiceStateTrl));
            return _idObjTrlParser.Trl;
        }

        private SQLServiceStateTrl(string trl, IConnection conn, EnumServiceControlActions enumServiceControlActions, string sServiceName)
            : base(trl, conn)
        {
            // The action becomes its script string through the lazily built action table.
            string sServiceAction = ConvertEnumServiceControlActionsToServiceAction(enumServiceControlActions);

            SqlParameter schema = new SqlParameter("@ServiceAction", sServiceAction);
            SqlParameter objName = new SqlParameter("@ServiceName",  sServiceName);
            
            // If Init has not run yet, this assigns null.
            Sql = _sqlServiceStatePropsSql;

            Parameters = new Object[] { schema, objName };
        }
        static public void Init()
        {
            // The 2000-era query is registered at construction under version key "8.0", and the
            // 2005 query is then added under "9.0".
            _sqlServiceStatePropsSql = new Sql(typeof(SQLServiceStateTrl),
                    "SQLServiceState",
                    "Server Service Account Properties",
                    Query.ServerProperties.SQLServiceState2K, "SqlServer", "8.0");
            _sqlServiceStatePropsSql.Add(Query.ServerProperties.SQLServiceState2005, "SqlServer", "9.0");
        }

        /// <summary>
        /// Helper 
        /// </summary>
        /// <param name="sStateName"></param>
        /// <returns></returns>
        static public EnumServiceState ConvertServiceStateStringToEnumServiceState(string sStateName)
        {
            // Unknown is the result when no other state matches. It is skipped during the search,
            // so a prefix can never select it.
            EnumServiceState enumServiceState = EnumServiceState.Unknown;

            foreach (KeyValuePair<EnumServiceState, string> kvpServiceState in ServiceStates)
            {
                // A state matches when its script string is a case-insensitive prefix of the
                // input; for example, a script string "Ab" would match "abc". The first match in
                // dictionary enumeration order wins.
                if (!kvpServiceState.Key.Equals(EnumServiceState.Unknown) && sStateName.StartsWith(kvpServiceState.Value, StringComparison.InvariantCultureIgnoreCase))
                {
                    enumServiceState = kvpServiceState.Key;
                    break;
                }

            }

            return enumServiceState;
        }

        static public String ConvertEnumServiceControlActionsToServiceAction(EnumServiceControlActions enumServiceControlActions)
        {
            // An action value outside the enum's declared values has no entry, so the indexer
            // throws KeyNotFoundException.
            return ServiceControlActions[enumServiceControlActions];
        }
    }

}
