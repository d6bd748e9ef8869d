/*
 * Builds the create script for one database role. The script options from the base class go to a
 * RoleProperties made in CreateLike mode over the role's BaseTrl, and its text is wrapped in a
 * ScriptClass. BaseTrl and ExtendedPropInfo are both looked up from the connection and the
 * parser's Schema and DatabaseObject, so the path given to the constructor decides which role is
 * scripted. GetRoleObjectScriptTrl turns a base object location into that path first.
 */
using System;
using System.Text;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.Roles;

namespace Quest.Toad.SqlServer.Trl.Roles
{
    /// <summary>
    /// Summary description for Object Scripts Trl
    /// </summary>
    public class RoleObjectScriptTrl : BaseObjectScriptTrl
    {
        #region Constructor
        public RoleObjectScriptTrl(string trlPath, IConnection iconn)
            : base(trlPath, iconn) { }
        #endregion

        #region BaseObjectScriptTrl methods
        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
        {
            StringBuilder sb = new StringBuilder();
            // BaseTrl calls GetRoleTrl on every read, so each script request looks the role up
            // again from the parser fields.
            sb.Append(new RoleProperties(BaseTrl, Doe.Common.Enums.EnumActionType.CreateLike) { ScriptOptions = scriptOptions }.GetScript(false));
            return new ScriptClass(sb);
        }
        #endregion

        #region Properties
        public override ITrl BaseTrl
        {
            get { return RoleTrl.GetRoleTrl(Connection, Parser.Schema, Parser.DatabaseObject); }
        }

        public override ToadObjectType ObjectType
        {
            get { return ToadObjectType.DatabaseRole; }
        }

        public override ExtendedPropsObjectInfo ExtendedPropInfo
        {
            get { return ExtendedPropsObjectInfo.GetRoleInfo(Connection, Parser.Schema, Parser.DatabaseObject); }
        }
        
        #endregion
        
        #region static methods
        /// <summary>
        /// The location is derived from trlBaseObject, so callers pass the role's own location, not
        /// a script path.
        /// </summary>
        public static RoleObjectScriptTrl GetRoleObjectScriptTrl(string trlBaseObject, IConnection connection)
        {
            string trlPath = BaseObjectScriptTrl.GetObjectScriptTrlLocation(trlBaseObject);
            RoleObjectScriptTrl trl = new RoleObjectScriptTrl(trlPath, connection);
            return trl;
        }
        #endregion
    }
}
