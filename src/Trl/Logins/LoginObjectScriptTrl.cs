/*
 * Builds a create-like script for a server login, choosing the Azure or the regular login
 * properties class from BaseTrl's connection. Both branches apply the caller's options, then set
 * ShowPasswordOpenly to false and ScriptForScriptPage to true before generating the text. BaseTrl
 * looks up the login from the locator's schema slot. DatabaseName and ExtendedPropInfo return
 * null.
 */
using System;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Logins;
using Quest.Toad.Trl;
using System.Text;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Trl.Logins
{
    public class LoginObjectScriptTrl : BaseObjectScriptTrl
    {
        public LoginObjectScriptTrl(string trlPath, IConnection iconn)
            : base(trlPath, iconn)
        {
        }

        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
        {
            StringBuilder sb = new StringBuilder();

            // BaseTrl calls LoginTrl.GetTrl on every access, so the Azure check and the properties
            // constructor each get their own instance.
            if (Utils.IsAzure(BaseTrl.Connection))
            {
                LoginPropertiesAzure loginProperties = new LoginPropertiesAzure(BaseTrl, EnumActionType.CreateLike);
                loginProperties.ScriptOptions = scriptOptions;

                //In this case the script represents a script for create like method
                //This should script password, so it can be created like the existing login
                loginProperties.ScriptOptions.ShowPasswordOpenly = false;
                loginProperties.ScriptOptions.ScriptForScriptPage = true;
                sb.Append(loginProperties.GetScript());
            }
            else
            {
                LoginProperties loginProperties = new LoginProperties(BaseTrl, EnumActionType.CreateLike);
                loginProperties.ScriptOptions = scriptOptions;

                //In this case the script represents a script for create like method
                //This should script password, so it can be created like the existing login
                loginProperties.ScriptOptions.ShowPasswordOpenly = false;
                loginProperties.ScriptOptions.ScriptForScriptPage = true;
                sb.Append(loginProperties.GetScript());
            }
            // Both branches append into the same builder, which is then wrapped as the script
            // result.
            return new ScriptClass(sb);
        }

        public override string DatabaseName
        {
            get
            {
                return null;
            }
        }

        public override Toad.Trl.ITrl BaseTrl
        {
            get
            {
                // The login name is read from the schema slot of this script locator.
                return LoginTrl.GetTrl(this.Connection, Parser.Schema);
            }
        }

        public override ToadObjectType ObjectType
        {
            get { return ToadObjectType.Login; }
        }

        public override Doe.Common.ExtendedProperties.ExtendedPropsObjectInfo ExtendedPropInfo
        {
            get { return null; }
        }

        public static LoginObjectScriptTrl GetLoginObjectScriptTrl(String baseTrlLocation, IConnection connection)
        {
            // The script locator is the given login locator with /SCRIPT appended; for example, L
            // becomes L/SCRIPT.
            return new LoginObjectScriptTrl(baseTrlLocation + "/SCRIPT", connection);
        }
    }
}
