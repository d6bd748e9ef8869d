using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.LinkedServers;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Doe.Databases;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;


namespace Quest.Toad.SqlServer.Trl.LinkedServers
{
    /// <summary>
    /// Script node for a linked server; the script is built by the linked server properties object
    /// in CreateLike mode.
    /// </summary>
    public class LinkedServerObjectScriptTrl : BaseObjectScriptTrl
    {
        public LinkedServerObjectScriptTrl(string trlPath, IConnection iconn)            
            : base(trlPath, iconn)
        {
        }

        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
        {
            EnumActionType actionType = EnumActionType.CreateLike;

            LinkedServerProperties doeObject = new LinkedServerProperties((LinkedServerTrl)BaseTrl, actionType);
            // Logins must be loaded before GetScript so the script includes the linked server
            // login mappings.
            doeObject.LoadLogins(actionType);
            doeObject.ScriptOptions = scriptOptions;
            string script = doeObject.GetScript(null);

            return new ScriptClass(script);
        }

        public override ToadObjectType ObjectType
        {
            get { return ToadObjectType.LinkedServer; }
        }

        public override ITrl BaseTrl
        {
            get 
            {
                // Rebuilds the parent locator from this one by changing the type to LINKEDSERVER
                // and clearing Extra and DatabaseObject, so a new LinkedServerTrl comes back on
                // every access.
                TrlParser builder = new TrlParser(Location);
                builder.Type = "LINKEDSERVER";                
                builder.Extra = null;
                builder.DatabaseObject = null;
                LinkedServerTrl lstTrl = new LinkedServerTrl(builder.Trl, Connection);
                return lstTrl; 
            }
        }

        public override string DatabaseName
        {
            get 
            {
                // Linked servers are server-level objects, so scripts are run against master.
                return "master";
            }
        }

        public override Quest.Toad.SqlServer.Doe.Common.ExtendedProperties.ExtendedPropsObjectInfo ExtendedPropInfo
        {
            // It is advisable to return this value as null, even if the object 'LinkedServer' supports Extended Property(EP),
            // because we are already retrieving the EP from the base Trl object 'LinkedServerTrl'.
            // Restricting to Retrieve EP here, will save us unnecessary overhead(the object can have 
            // more than one Trl classes that can retrieve the EP).
            get
            {
                return null;
            }            
        }


        public static LinkedServerObjectScriptTrl GetLinkedServerObjectScriptTrl(string trl, IConnection connection)
        {
            return new LinkedServerObjectScriptTrl(trl, connection);
        }
    }
}
