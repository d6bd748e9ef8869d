/*
 * Loads the operators attached to one alert and turns each result row into an OperatorInfo. A
 * caller normally goes through GetOperatorsForAlertInfoTrl, which rewrites the connection's
 * locator as an ALERT entry ending in /OPERATORSFORALERT. The constructor then reads the alert
 * name back from the locator's schema part and binds it as @AlertName. Init must run before the
 * query executes, because it registers the shared statement's query text for server version 8.0.
 */
using System;
using System.Data.SqlClient;
using Quest.FastData;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.SqlServer.Doe.Alerts;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Query;
using System.Collections.Generic;
using Quest.Toad.Cache;


namespace Quest.Toad.SqlServer.Trl.Alerts
{
    public sealed class OperatorsForAlertInfoTrl : SqlTrl
    {
        static Sql sqlStatement = new Sql(typeof(OperatorsForAlertInfoTrl), "OperatorsForAlertInfo",
            "Loads the information about the operators for alert");

        public OperatorsForAlertInfoTrl(string uri, IConnection conn) : base(uri, conn)
        {
            TrlParser alertTrl = new TrlParser(uri);

            base.Sql = sqlStatement;
            // The alert name is read from the schema slot of the locator, so this parsing must
            // match the layout that GetOperatorsForAlertInfoTrl builds.
            this.Parameters = new object[] { new SqlParameter("@AlertName", alertTrl.Schema)};
        }

        public static void Init()
        {
            sqlStatement.Add(Query.Alerts.OperatorsForAlertInfo, "SqlServer", "8.0");
        }

        protected override object EncapsulateData(object data)
        {
            return new SqlServerListCache(this, data);
        }

        public List<OperatorInfo> OperatorInfoList
        {
            get
            {
                // The list is sized to the row count up front, and a new list is built on every
                // read of the property.
                List<OperatorInfo> result = new List<OperatorInfo>(base.FastTable.Rows.Count);
                foreach (FastRow row in base.FastTable.Rows)
                {
                    string operatorName;
                    bool useEmail, useNetsend, usePager;
                    
                    operatorName = DoeUtils.ReadSqlStringField(row, "operator_name");
                    // Any positive value counts as enabled; zero or a negative value gives false.
                    useEmail = DoeUtils.ReadSqlInt32Field(row, "use_email") > 0 ? true : false;
                    useNetsend = DoeUtils.ReadSqlInt32Field(row, "use_netsend") > 0 ? true : false;
                    usePager = DoeUtils.ReadSqlInt32Field(row, "use_pager") > 0 ? true : false;

                    // Every operator read here is tagged with the Create action type.
                    result.Add(new OperatorInfo(operatorName, useEmail, useNetsend, usePager, Toad.SqlServer.Doe.Common.Enums.EnumActionType.Create));
                }
                return result;
            }
        }

        public static OperatorsForAlertInfoTrl GetOperatorsForAlertInfoTrl(IConnection connection, string alertName)
        {
            TrlParser newTrl = TrlHelper.GetParser(connection, alertName);
            // Forcing the type to ALERT keeps the connection and alert name from the parser and
            // changes only the object kind in the locator.
            newTrl.Type = "ALERT";

            return new OperatorsForAlertInfoTrl(newTrl.ToString() + "/OPERATORSFORALERT", connection);
        }

    }
}
