/*
 * Builds the create script for one server role. A ServerRoleProperties in CreateLike mode over the
 * role's ServerRoleTrl gets the caller's script options, and its script is returned as is. Unlike
 * the database role script, DatabaseName and ExtendedPropInfo return null, and BaseTrl looks the
 * role up from the connection and the parser's Schema only. GetTrl turns a base object location
 * into the script path.
 */
using System;

using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Doe.Common.ExtendedProperties;
using Quest.Toad.SqlServer.Doe.ServerRoles;

namespace Quest.Toad.SqlServer.Trl.Roles
{
    /// <summary>
    /// Summary description for Object Scripts Trl
    /// </summary>
    public class ServerRoleObjectScriptTrl : BaseObjectScriptTrl
    {
        #region Constructor
        public ServerRoleObjectScriptTrl(string trlPath, IConnection iconn)
            : base(trlPath, iconn) { }
        #endregion

        #region BaseObjectScriptTrl methods
        protected override ScriptClass GetScriptFromDoeObject(ScriptOptions scriptOptions)
        {
            return new ServerRoleProperties(BaseTrl, Doe.Common.Enums.EnumActionType.CreateLike) { ScriptOptions = scriptOptions }.GetScript();
        }
        #endregion

        #region Properties
        public override string DatabaseName
        {
            // No database is named for this object; BaseTrl resolves the role without one.
            get { return null; }
        }

        public override ToadObjectType ObjectType
        {
            get { return ToadObjectType.ServerRole; }
        }

        public override ITrl BaseTrl
        {
            get { return ServerRoleTrl.GetTrl(Connection, Parser.Schema); }
        }

        public override ExtendedPropsObjectInfo ExtendedPropInfo
        {
            // Callers get null here rather than extended property info.
            get { return null; }
        }

        #endregion

        #region static methods
        public static ServerRoleObjectScriptTrl GetTrl(string trlBaseObject, IConnection connection)
        {
            string trlPath = BaseObjectScriptTrl.GetObjectScriptTrlLocation(trlBaseObject);
            ServerRoleObjectScriptTrl trl = new ServerRoleObjectScriptTrl(trlPath, connection);
            return trl;
        }
        #endregion
    }
}
