/*
 * Produces the creation script for a database user. BaseTrl resolves the user node from the
 * database and user name in the parsed location. GetScriptFromDoeObject passes that node, with the
 * CreateLike action, to UserProperties, applies the caller's options and wraps the generated text.
 * ExtendedPropInfo identifies the same user for extended properties, and GetUserObjectScriptTrl
 * derives the script location from a base object location.
 */
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using Quest.Toad.Trl;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Triggers;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Norlera;
using Quest.FastData;

namespace Quest.Toad.SqlServer.Trl.Users
{
    public class UserObjectScriptTrl : BaseObjectScriptTrl
    {
        public UserObjectScriptTrl(string trlPath, IConnection iconn)
            : base(trlPath,iconn)
        {
        }

        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
        {
            StringBuilder sb = new StringBuilder();
            Doe.Users.UserProperties props =
                        new Toad.SqlServer.Doe.Users.UserProperties(this.BaseTrl, EnumActionType.CreateLike);
            // The options are assigned before GetScript is called, so the generated text is built
            // with them.
            props.ScriptOptions = scriptOptions;
            sb.Append(props.GetScript());
            return new ScriptClass(sb);
        }

        public override ITrl BaseTrl
        {
            get 
            { 
                // The user node is resolved on every access and never stored.
                return UserTrl.GetUserTrl(this.Connection, Parser.Schema, Parser.DatabaseObject);
            }           
        }

        public override ToadObjectType ObjectType
        {
            get
            {
                return ToadObjectType.User;
            }
        }

        #region << Extended Properties >>

        public override ExtendedPropsObjectInfo ExtendedPropInfo
        {
            get
            {
                // Uses the same database and user name as BaseTrl, so the properties belong to the
                // scripted user.
                return ExtendedPropsObjectInfo.GetUserObjectInfo(Parser.Schema, Parser.DatabaseObject);
            }
        }
        #endregion

        public static UserObjectScriptTrl GetUserObjectScriptTrl(string trlBaseObject, IConnection connection)
        {
            // The script node's location is derived from the user's location and is not passed in
            // directly.
            string location = BaseObjectScriptTrl.GetObjectScriptTrlLocation(trlBaseObject);
            UserObjectScriptTrl trl = new UserObjectScriptTrl(location, connection);
            return trl;
        }


    }
}
