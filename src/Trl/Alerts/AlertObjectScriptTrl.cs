/*
 * Supplies the object script for an alert node. GetAlertObjectScriptTrl builds the script path
 * from a base object path, and GetScriptFromDoeObject loads the alert through BaseTrl as
 * CreateLike AlertProperties and returns its script with the given options.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Alerts;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;

namespace Quest.Toad.SqlServer.Trl.Alerts
{
    internal class AlertObjectScriptTrl: BaseObjectScriptTrl
    {
        public static AlertObjectScriptTrl GetAlertObjectScriptTrl(string trlBaseObject, IConnection connection)
        {
            var alertObjectScriptTrlPath = GetObjectScriptTrlLocation(trlBaseObject);
            var alertObjectScriptTrl = new AlertObjectScriptTrl(alertObjectScriptTrlPath, connection);
            return alertObjectScriptTrl;
        }

        public AlertObjectScriptTrl(string trlPath, IConnection iconn)
            : base(trlPath, iconn)
        {
        }

        protected override SqlServer.Common.ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
        {
            // Each read of BaseTrl builds a new AlertTrl, so the properties are loaded from a
            // fresh alert TRL.
            var props = AlertProperties.CreateInstance(BaseTrl, EnumActionType.CreateLike);
            props.ScriptOptions = scriptOptions;
            return new ScriptClass(props.GetScript());
        }

        public override Quest.Toad.Trl.ITrl BaseTrl
        {
            get
            {
                // The alert name comes from this TRL's Schema part and is placed into an ALERT TRL
                // based on the connection's type TRL.
                var trlParserAlert = new TrlParser(Connection.TypeTrl) { Type = "ALERT", Schema = Parser.Schema };
                var trlAlert = new AlertTrl(trlParserAlert.Trl, Connection);
                return trlAlert;
            }
        }

        public override Quest.Toad.Db.ToadObjectType ObjectType
        {
            get { return ToadObjectType.ConfiguartionObject; }
        }

        public override Doe.Common.ExtendedProperties.ExtendedPropsObjectInfo ExtendedPropInfo
        {
            get { return null; }
        }

        public override string DatabaseName
        {
            // Alerts are reported as msdb objects whatever database the connection uses.
            get { return "msdb"; }
        }

        public override string ObjectName
        {
            // The alert name doubles as the object name; there is no owner and no
            // extended-property info.
            get { return Parser.Schema; }
        }

        public override string ObjectOwner
        {
            get { return null; }
        }
    }
}
