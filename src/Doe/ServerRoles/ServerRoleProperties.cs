/*
 * Holds the editable state behind a server role create or alter screen and turns it into T-SQL.
 * For Alter and CreateLike, the constructor loads the role name, owner and fixed-role flag. It
 * then fills the members list with logins and roles and the memberships list with roles, and ticks
 * the entries the role already has on the server. Both lists are then copied into the Original
 * lists. The screen changes CheckBox flags and the owner; RefreshData and the RestoreOriginal
 * methods rebuild the lists from server data while carrying ticks over by trl location. GetScript
 * scripts every ticked entry for Create and CreateLike, and only the differences from the Original
 * lists for Alter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quest.Toad.Trl;

using Quest.Toad.SqlServer.Trl.Roles;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.Cache;
using Quest.Toad.SqlServer.Trl.Logins;

namespace Quest.Toad.SqlServer.Doe.ServerRoles
{
    public class ServerRoleProperties
    {
        /// <summary>
        /// Raised by the RoleName setter only when the value actually changes, with this object as
        /// sender and null event args.
        /// </summary>
        public EventHandler RoleNameChanged;

        private ITrl _trl;
        /// <summary>
        /// Taken from ServerRoleTrl.IsFixedRole; when true, GetClearMbList keeps sysadmin in the
        /// role lists.
        /// </summary>
        private bool _isFixedRole;
        private ITrl _roleOwnerTrl;
        /// <summary>
        /// Set only for Alter and CreateLike; GetScript compares the owner name against it to
        /// decide whether to emit ALTER AUTHORIZATION.
        /// </summary>
        private ITrl _roleOwnerTrlOriginal;
        private EnumActionType _actionType = EnumActionType.Create;
        private string _roleName = string.Empty;
        /// <summary>
        /// Each record stands for one candidate login or role, and its CheckBox marks membership.
        /// The Original lists hold separate record copies made at construction.
        /// </summary>
        private List<ServerRoleMbRecord> _membersList = new List<ServerRoleMbRecord>();
        private List<ServerRoleMbRecord> _membersListOriginal = new List<ServerRoleMbRecord>();
        /// <summary>
        /// Memberships are the roles this role belongs to, while members are the logins and roles
        /// that belong to this role.
        /// </summary>
        private List<ServerRoleMbRecord> _membershipsList = new List<ServerRoleMbRecord>();
        private List<ServerRoleMbRecord> _membershipsListOriginal = new List<ServerRoleMbRecord>();
        private SqlServer.Doe.Base.ScriptOptions _scriptOptions = new SqlServer.Doe.Base.ScriptOptions();
        /// <summary>
        /// Stays empty for Create; GetClearMbList uses it in Alter to keep the role out of its own
        /// lists.
        /// </summary>
        private string _roleNameOriginal = string.Empty;

        public ServerRoleProperties(ITrl trl, EnumActionType actionType)
        {
            _trl = trl;
            _actionType = actionType;

            // The role name is taken from the Schema part of the passed trl's parser.
            if(actionType== EnumActionType.Alter || actionType== EnumActionType.CreateLike)
            {
                RoleName = this.Trl.Parser.Schema;
                ServerRoleTrl tmp = _trl as ServerRoleTrl;
                if (tmp != null)
                {
                     _isFixedRole = tmp.IsFixedRole;
                }

                // The owner comes from a PROPERTIES trl under the role's location. OwnerType
                // chooses a login trl or a server role trl, and any other type leaves the owner
                // null.
                string currentLocation = ServerRoleTrl.GetTrlLocation(RoleName, this._trl.Connection);
                ServerRolePropertiesTrl roleProperties = new ServerRolePropertiesTrl(
                        currentLocation + "/PROPERTIES" , this._trl.Connection);
               
                if (roleProperties.OwnerType == ToadObjectType.Login)
                {
                    LoginTrl roleOwner = LoginTrl.GetTrl(this._trl.Connection, roleProperties.Owner);
                    RoleOwnerTrl = roleOwner;
                }
                else if (roleProperties.OwnerType == ToadObjectType.ServerRole)
                {
                    ServerRoleTrl roleOwner = ServerRoleTrl.GetTrl(this._trl.Connection, roleProperties.Owner);
                    RoleOwnerTrl = roleOwner;
                }

                // Snapshots are taken after the owner is resolved, so an unchanged owner produces
                // no ALTER AUTHORIZATION.
                _roleNameOriginal = _roleName;
                _roleOwnerTrlOriginal = _roleOwnerTrl;
            }

            // Members of sysadmin are limited to logins; for other roles, non-fixed server roles
            // may be members too.
            EnumNeedRoles enmNeedRoles = EnumNeedRoles.OnlyCustomRoles ;
            if (string.Compare(this.RoleName, "sysadmin", true)==0)
            {
                enmNeedRoles = EnumNeedRoles.NoRoles;
            }

            // Lists must be filled before ReadMembers and ReadMemberships, because those only tick
            // records already present. Server members without a matching record are ignored.
            GetClearMbList(_membersList, true, enmNeedRoles);
            GetClearMbList(_membershipsList, false, EnumNeedRoles.AllRoles);
                


            if (actionType == EnumActionType.Alter || actionType == EnumActionType.CreateLike)
            {
                ReadMembers(_membersList);
                ReadMemberships(_membershipsList);
            }

            // For Create, the copies hold only unticked records.
            CopyList(_membersList, _membersListOriginal);
            CopyList(_membershipsList, _membershipsListOriginal);
        }

        #region Members

        #region Access Interface

        public ITrl Trl
        {
            get { return _trl; }
            set { _trl = value; }
        }

        public EnumActionType ActionType
        {
            get { return _actionType; }
        }

        public string RoleName
        {
            get { return _roleName; }

            set
            {
                if (_roleName != value)
                {
                    _roleName = value;
                    if (this.RoleNameChanged != null)
                    {
                        this.RoleNameChanged(this, null);
                    }
                }
            }
        }

        public string RoleNameOriginal
        {
            get { return _roleNameOriginal; }
        }

        

        public string RoleOwner
        {
            get
            {
                return GetRoleOwnerFromTrl(_roleOwnerTrl);
            }
        }

        public ToadObjectType OwnerType
        {
            get
            {
                if (_roleOwnerTrl == null)
                {
                    // The enum's zero value stands for no owner.
                    return 0;
                }
                else 
                {
                    return SqlServer.Common.Utils.TrlTypeNameToToadObjectType(_roleOwnerTrl);
                }
            }
        }

        public ITrl RoleOwnerTrl
        {
            get { return _roleOwnerTrl; }
            set { _roleOwnerTrl = value; }
        }

        public ITrl RoleOwnerTrlOriginal
        {
            get { return _roleOwnerTrlOriginal; }
        }

        public List<ServerRoleMbRecord> MembersList
        {
            get { return _membersList; }
        }

        public List<ServerRoleMbRecord> MembersListOriginal
        {
            get { return _membersListOriginal; }
        }

        public List<ServerRoleMbRecord> MembershipsList
        {
            get{ return _membershipsList; }
        }

        public List<ServerRoleMbRecord> MembershipsListOriginal
        {
            get { return _membershipsListOriginal; }
        }

        public SqlServer.Doe.Base.ScriptOptions ScriptOptions
        {
           get { return _scriptOptions; }
           set { _scriptOptions = value; }

        }

        #endregion 


        /// <summary>
        /// Invalidates the cached login list, role list and this role's member and membership trls,
        /// then rebuilds both lists. CheckBox states from before the refresh are copied back by trl
        /// location, so the user's ticks survive. Records new on the server start unticked, and
        /// records gone from the server are dropped. The Original lists are not touched. Members
        /// are requested with OnlyCustomRoles here regardless of the role name.
        /// </summary>
        public void RefreshData()
        {
            // Copies are needed because GetClearMbList clears these same list objects in place.
            List<ServerRoleMbRecord> originalMembersList = new List<ServerRoleMbRecord>();
            CopyList(this.MembersList, originalMembersList);
            
            List<ServerRoleMbRecord> originalMembershipsList = new List<ServerRoleMbRecord>();
            CopyList(this.MembershipsList, originalMembershipsList);

            // Invalidate cache
            Cache.LiveCache.InvalidateCache(LoginListTrl.GetLoginListTrlLocation(this.Trl.Connection), false);
            Cache.LiveCache.InvalidateCache(ServerRoleListTrl.GetTrlLocation(this.Trl.Connection), false);
            ServerRoleMembersTrl membersTrl = ServerRoleMembersTrl.GetTrl(this.Trl.Connection, this.RoleName);
            membersTrl.InvalidateCache();
            ServerRoleMembershipsTrl memberhipsTrl = ServerRoleMembershipsTrl.GetTrl(this.Trl.Connection, this.RoleName);
            memberhipsTrl.InvalidateCache();

            GetClearMbList(this.MembersList, true, EnumNeedRoles.OnlyCustomRoles);
            GetClearMbList(this.MembershipsList, false, EnumNeedRoles.AllRoles);

            // Restore check box states
            foreach (ServerRoleMbRecord cur in this.MembersList)
            {
                ServerRoleMbRecord original = FindRecordByTrlLocation(originalMembersList, cur.Trl.Location);
                if (original != null)
                {
                    cur.CheckBox = original.CheckBox;
                }
            }
            foreach (ServerRoleMbRecord cur in this.MembershipsList)
            {
                ServerRoleMbRecord original = FindRecordByTrlLocation(originalMembershipsList, cur.Trl.Location);
                if (original != null)
                {
                    cur.CheckBox = original.CheckBox;
                }
            }
        }

        /// <summary>
        /// Linear search returning the first record whose Trl is non-null and whose Location
        /// matches, or null.
        /// </summary>
        private static ServerRoleMbRecord FindRecordByTrlLocation(List<ServerRoleMbRecord> lst, string trlLocation)
        {
            foreach (ServerRoleMbRecord cur in lst)
            {
                if (cur.Trl != null && cur.Trl.Location == trlLocation)
                {
                    return cur;
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// isMember true targets MembersList and false targets MembershipsList; the server is not
        /// queried.
        /// </summary>
        public void MembersSetAll(bool newValue, bool isMember)
        {
            foreach (ServerRoleMbRecord mbRec in isMember? this.MembersList: this.MembershipsList)
            {
                mbRec.CheckBox=newValue;
            }
        }

        /// <summary>
        /// Rebuilds the list from server data and re-applies the ticks saved at construction.
        /// Records absent from that snapshot stay unticked.
        /// </summary>
        public void MembersRestoreOriginal()
        {
            this.GetClearMbList(this.MembersList, true, EnumNeedRoles.OnlyCustomRoles);
            foreach (ServerRoleMbRecord mbRecCur in this.MembersList)
            {
                ServerRoleMbRecord mbRecPrevVersion = FindRecordByTrlLocation(this.MembersListOriginal ,mbRecCur.Trl.Location);
                if(mbRecPrevVersion!=null) mbRecCur.CheckBox= mbRecPrevVersion.CheckBox;
            }
        }

        public void MembershipsRestoreOriginal()
        {
            this.GetClearMbList(this.MembershipsList, false, EnumNeedRoles.AllRoles);
            foreach (ServerRoleMbRecord mbRecCur in this.MembershipsList)
            {
                ServerRoleMbRecord mbRecPrevVersion = FindRecordByTrlLocation(this.MembershipsListOriginal, mbRecCur.Trl.Location);
                if (mbRecPrevVersion != null) mbRecCur.CheckBox = mbRecPrevVersion.CheckBox;
            }
        }


        /// <summary>
        /// Builds the script for the current action; any other action type produces no statements.
        /// If the builder ends up shorter than two characters, an empty ScriptClass is returned;
        /// otherwise USE [master]; is prefixed when that option is enabled. Example for Create:
        /// role a]b with owner sa gives CREATE SERVER ROLE [a]]b] AUTHORIZATION [sa]; followed by
        /// one ADD statement per ticked record.
        /// </summary>
        public SqlServer.Common.ScriptClass GetScript()
        {
            StringBuilder sb = new StringBuilder();

            // Counts emitted ADD and DROP statements, so a trailing batch separator is appended
            // only if at least one was written.
            int count = 0;

            if (this.ActionType == EnumActionType.Create || this.ActionType == EnumActionType.CreateLike)
            {
                // Check For Existense Begin

                if (this.ScriptOptions.CheckForExistenceEnabled)
                {
                    SqlServer.Common.ScriptUtils.GetScriptIfNotExistsObjectOpen(sb, this.ScriptOptions, this.Trl);
                    sb.AppendLine();
                }

                // Main

                sb.AppendFormat("CREATE SERVER ROLE [{0}]", RoleName.Replace("]", "]]"));
                // With an empty owner the AUTHORIZATION clause is left out.
                if (!string.IsNullOrEmpty(RoleOwner))
                {
                    sb.AppendFormat(" AUTHORIZATION [{0}]", RoleOwner.Replace("]", "]]"));
                }
                sb.Append(";");

                // Check For Existense End

                if (this.ScriptOptions.CheckForExistenceEnabled)
                {
                    sb.AppendLine();
                    sb.Append("END");
                }

                SqlServer.Common.ScriptUtils.AppendGo(sb, this.ScriptOptions);

                // Members

                foreach (ServerRoleMbRecord cur in this.MembersList)
                {
                    if (cur.CheckBox)
                    {
                        writeMember(EnumAddOrRemove.Add, sb, cur.MemberName, this.RoleName);
                        count++;
                    }
                }

                // Memberships

                foreach (ServerRoleMbRecord cur in this.MembershipsList)
                {
                    if (cur.CheckBox)
                    {
                        writeMember(EnumAddOrRemove.Add, sb, RoleName, cur.MemberName);
                        count++;
                    }
                }

                if (count > 0)
                {
                    SqlServer.Common.ScriptUtils.AppendGo(sb, this.ScriptOptions);
                }

            }
            else if (this.ActionType == EnumActionType.Alter)
            {
                // Owner

                if (this.RoleOwner != GetRoleOwnerFromTrl(this._roleOwnerTrlOriginal))
                {
                    sb.AppendFormat("ALTER AUTHORIZATION ON SERVER ROLE::[{0}] TO [{1}]", RoleName.Replace("]", "]]"), this.RoleOwner.Replace("]", "]]"));
                    SqlServer.Common.ScriptUtils.AppendGo(sb, this.ScriptOptions);
                    sb.AppendLine();
                }

                // Members

                count = 0;
                foreach (ServerRoleMbRecord cur in this.MembersList)
                {
                    // A record missing from the snapshot counts as previously unticked. Ticking it
                    // scripts an ADD, and leaving it unticked scripts nothing.
                    bool checkBoxOld = false;
                    ServerRoleMbRecord original = GetRecord(this._membersListOriginal, cur.Trl.Location);
                    if(original!=null)
                    {
                        checkBoxOld = original.CheckBox;
                    }
                    

                    // Only changes produce statements: unticked to ticked gives ADD, ticked to
                    // unticked gives DROP, and unchanged records are skipped.
                    if (cur.CheckBox && !checkBoxOld)
                    {
                        writeMember(EnumAddOrRemove.Add, sb, cur.MemberName, this.RoleName);
                        count++;
                    }
                    else if (!cur.CheckBox)
                    {
                        if (checkBoxOld)
                        {
                            writeMember(EnumAddOrRemove.Remove, sb, cur.MemberName, this.RoleName);
                            count++;
                        }

                    }
                }
                
                // Memberships

                foreach (ServerRoleMbRecord cur in this.MembershipsList)
                {

                    bool oldValue = false;
                    ServerRoleMbRecord original = GetRecord(_membershipsListOriginal, cur.Trl.Location);
                    if (original != null)
                    {
                        oldValue = original.CheckBox;

                    }


                    // Same transition rules as for members, with the role names in membership
                    // order.
                    if (cur.CheckBox && !oldValue)
                    {
                        writeMember(EnumAddOrRemove.Add, sb, RoleName, cur.MemberName);
                        count++;
                    }
                    else if (!cur.CheckBox)
                    {
                        if (oldValue)
                        {
                            writeMember(EnumAddOrRemove.Remove, sb, RoleName, cur.MemberName);
                            count++;
                        }
                    }
                }

                if (count > 0)
                {
                    SqlServer.Common.ScriptUtils.AppendGo(sb, this.ScriptOptions);
                }
            }
            
            // Fewer than two characters is treated as nothing scripted.
            if (sb.Length < 2)
            {
                return new Quest.Toad.SqlServer.Common.ScriptClass();
                
            }
            else
            {
                StringBuilder sbTemp = new StringBuilder();
                
                if (this.ScriptOptions.UseStatementEnabled)
                {
                    sbTemp.AppendLine("USE [master];");
                }
                
                sbTemp.AppendLine(sb.ToString());

                return new Quest.Toad.SqlServer.Common.ScriptClass(sbTemp);
            }
        }

        /// <summary>
        /// Servers with major version 11 or above get ALTER SERVER ROLE ... ADD or DROP MEMBER,
        /// with ] doubled. Version 10 or below gets an EXEC of sp_addsrvrolemember or
        /// sp_dropsrvrolemember in the schema from SysOrDbo, with ' doubled. Example on version 11:
        /// member bob and role r give ALTER SERVER ROLE [r] ADD MEMBER [bob];.
        /// </summary>
        private void writeMember(EnumAddOrRemove addOrRemove, StringBuilder sb, string member, string currentRole)
        {
            string tsql = string.Empty ;
            
            if (this.Trl.Connection.Version.Major >= 11)
            {
                tsql = (addOrRemove == EnumAddOrRemove.Add)?"ADD":"DROP";
            }
            else 
            {
                tsql = (addOrRemove == EnumAddOrRemove.Add) ? "sp_addsrvrolemember" : "sp_dropsrvrolemember";
            }

            // A newline separates statements, except when the builder is still empty.
            if (sb.Length > 0)
            {
                sb.AppendLine();
            }

            if (this.Trl.Connection.Version.Major <= 10)
            {
                sb.AppendFormat("EXEC [{0}].[{1}] @loginame = N'{2}', @rolename = N'{3}';", 
                    SqlServer.Common.ScriptUtils.SysOrDbo(this.Trl), tsql, member.Replace("'", "''"), currentRole.Replace("'", "''"));
            }
            else 
            {
                sb.AppendFormat("ALTER SERVER ROLE [{0}] {1} MEMBER [{2}];", 
                    currentRole.Replace("]", "]]"), tsql, member.Replace("]", "]]"));
 
            }
            
        }

        /// <summary>
        /// Empties the given list in place and refills it with new unticked records. Non-sa logins
        /// are added when logins is true. On major version 11 or above, server roles filtered by
        /// needRoles follow. Of those roles, public is always skipped, and sysadmin is skipped
        /// unless this role is fixed. In Alter, the role's own original name is skipped too.
        /// </summary>
        private void GetClearMbList(List<ServerRoleMbRecord> membersLst, bool logins, EnumNeedRoles needRoles)
        {
            if (membersLst == null)
            {
                membersLst = new List<ServerRoleMbRecord>();
            }
            membersLst.Clear();

            if (logins)
            {
                LoginListTrl trl = LoginListTrl.GetLoginListTrl(this.Trl.Connection);

                foreach (LoginTrl srvRoleCur in trl.GetTrls())
                {
                    if(!srvRoleCur.IsSA)
                    {             
                        ServerRoleMbRecord mbRecord = new ServerRoleMbRecord(srvRoleCur);
                        membersLst.Add(mbRecord);
                    }
                }
            }

            if (needRoles != EnumNeedRoles.NoRoles && this.Trl.Connection.Version.Major >= 11)
            {
                ServerRoleListTrl listTrl = ServerRoleListTrl.GetTrl(this.Trl.Connection);
                foreach (ServerRoleTrl roleCur in listTrl.GetTrls())
                {
                    if (needRoles==EnumNeedRoles.AllRoles ||
                        (needRoles==EnumNeedRoles.OnlyCustomRoles && !roleCur.IsFixedRole) ||
                        (needRoles==EnumNeedRoles.OnlyFixedRoles && roleCur.IsFixedRole)
                        )
                    {
                        // sysadmin and public are compared case-insensitively, while the original
                        // role name is compared exactly.
                        if (_isFixedRole || string.Compare(roleCur.Name, "sysadmin", true) != 0)
                        {
                            if (string.Compare(roleCur.Name, "public", true) != 0)
                            {
                                if(this._actionType != EnumActionType.Alter || roleCur.Name != this._roleNameOriginal)
                                {
                                    ServerRoleMbRecord mbRecord = new ServerRoleMbRecord(roleCur);
                                    membersLst.Add(mbRecord);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills dstList in place with new records that share the source Trl and copy its CheckBox.
        /// Ticking a record in one list therefore does not change the other.
        /// </summary>
        private void CopyList(List<ServerRoleMbRecord> sourceList, List<ServerRoleMbRecord> dstList)
        {
            if (dstList == null)
            {
                dstList = new List<ServerRoleMbRecord>();
            }
            else
            {
                dstList.Clear();
            }

            if (sourceList != null)
            {
                foreach (ServerRoleMbRecord mbSource in sourceList)
                {
                    ServerRoleMbRecord mbNew = new ServerRoleMbRecord(mbSource.Trl);
                    mbNew.CheckBox = mbSource.CheckBox;
                    dstList.Add(mbNew);
                }
            }
        }

        /// <summary>
        /// Ticks each record matching a current member of the role. Extra[2] of the member trl's
        /// parser is read as a type code: R maps to a server role location and anything else to a
        /// login location.
        /// </summary>
        private void ReadMembers(List<ServerRoleMbRecord> membersList)
        {
            ServerRoleMembersTrl trl = ServerRoleMembersTrl.GetTrl(this.Trl.Connection, RoleName);
            foreach (ITrl cur in trl.GetTrls())
            {
                string memberName = cur.Parser.DatabaseObject;
                // Assumes the parser's Extra holds at least three entries.
                string type = cur.Parser.Extra[2].Trim().ToUpper();
                string trlPath = string.Empty;
                if (type == "R")
                {
                    trlPath = ServerRoleTrl.GetTrlLocation(memberName, this.Trl.Connection);
                }
                else
                {
                    trlPath = LoginTrl.GetTrlLocation(this.Trl.Connection, memberName);
                }

                ServerRoleMbRecord mbRecord = GetRecord(membersList , trlPath);
              
                if (mbRecord != null)
                {
                    mbRecord.CheckBox = true;
                }
            }
        }

        /// <summary>
        /// Same mapping as ReadMembers, applied to the roles this role belongs to.
        /// </summary>
        private void ReadMemberships(List<ServerRoleMbRecord> membershipsList)
        {
            ServerRoleMembershipsTrl trl = ServerRoleMembershipsTrl.GetTrl(this.Trl.Connection, RoleName);
            foreach (ITrl cur in trl.GetTrls())
            {
                string memberName = cur.Parser.DatabaseObject;
                string type = cur.Parser.Extra[2].Trim().ToUpper();

                string trlPath = string.Empty;
                if (type == "R")
                {
                    trlPath = ServerRoleTrl.GetTrlLocation(memberName, this.Trl.Connection);
                }
                else
                {
                    trlPath = LoginTrl.GetTrlLocation( _trl.Connection, memberName);
                }

                ServerRoleMbRecord mbRecord = GetRecord(membershipsList, trlPath);
                if (mbRecord != null)
                {
                    mbRecord.CheckBox = true;
                }
            }
        }


        /// <summary>
        /// Returns the first record whose Trl location equals trlLocation, or null.
        /// </summary>
        private static ServerRoleMbRecord GetRecord(List<ServerRoleMbRecord> lst, string trlLocation) 
        {
            foreach (ServerRoleMbRecord srvRoleMem in lst)
            {
                if (srvRoleMem.Trl.Location == trlLocation)
                {
                    return srvRoleMem;
                }
            }

            return null;
        }

        /// <summary>
        /// An empty string means no owner.
        /// </summary>
        private static string GetRoleOwnerFromTrl(ITrl roleOwnerTrl)
        {
            if (roleOwnerTrl == null)
            {
                return string.Empty;
            }
            else 
            {
                return roleOwnerTrl.Name;
            }
        }
    }
}
