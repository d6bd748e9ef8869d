using System.Collections.Generic;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Doe.Common;
using Quest.Toad.SqlServer.Trl.Logins;
using Quest.Toad.SqlServer.Trl.Roles;

namespace Quest.Toad.SqlServer.Doe.Logins
{
    /// <summary>
    /// This class is used for Grid representing user mapping list.
    /// </summary>
    public class UserMapClass
    {
        /// <summary>
        /// Raw checked state; the Checked getter always reports the public role as checked,
        /// whatever this holds.
        /// </summary>
        private bool _checked;

        private List<UserMapClass> _rolesList;

        /// <summary>
        /// Login properties reference to store login properties and Trl.
        /// </summary>
        private LoginProperties _loginProperties;
        /// <summary>
        /// Defines whether Name was edited manually.
        /// It is used for getting roles with UserName for checking.
        /// </summary>
        private bool _touched;

        /// <summary>
        /// Constructor for default empty class.
        /// </summary>
        /// <param name="loginProperties">Login properties reference, to check read/write mode.</param>
        public UserMapClass(LoginProperties loginProperties)
        {
            this._loginProperties = loginProperties;
        }

        /// <summary>
        /// Constructor for first item in the list.
        /// </summary>
        /// <param name="databaseName">Database name.</param>
        /// <param name="loginProperties">Login properties reference, to check read/write mode.</param>
        public UserMapClass(string databaseName, LoginProperties loginProperties)
        {
            this._loginProperties = loginProperties;
            this._databaseName = databaseName;
        }

        /// <summary>
        /// Constructor for class for list filling without checked check.
        /// </summary>
        /// <param name="databaseName">Database name.</param>
        /// <param name="name">User name.</param>
        /// <param name="loginProperties">Login properties reference, to check read/write mode.</param>
        public UserMapClass(string databaseName, string name, LoginProperties loginProperties)
        {
            this._loginProperties = loginProperties;
            this._databaseName = databaseName;
            this._name = name;
        }

        /// <summary>
        /// Constructor for full list filling.
        /// </summary>
        /// <param name="databaseName">Database name.</param>
        /// <param name="name">User name.</param>
        /// <param name="checkedState">Checked or not state.</param>
        /// <param name="loginProperties">Login properties reference, to check read/write mode.</param>
        public UserMapClass(string databaseName, string name, bool checkedState, LoginProperties loginProperties)
        {
            this._loginProperties = loginProperties;
            this._databaseName = databaseName;
            this._name = name;
            this._checked = checkedState;
        }

        /// <summary>
        /// Defines whether Name was touched manually or not.
        /// </summary>
        public bool Touched
        {
            get
            {
                return _touched;
            }
            set
            {
                _touched = value;
            }
        }

        /// <summary>
        /// Database name property.
        /// </summary>
        public string DatabaseName
        {
            get
            {
                return this._databaseName;
            }
            set
            {
                this._databaseName = value;
            }
        }
        /// <summary>
        /// Empty DatabaseName marks a role row; a non-empty one marks a database mapping row.
        /// </summary>
        private string _databaseName = string.Empty;

        /// <summary>
        /// Returns or sets login name.
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(this.DatabaseName))
                {
                    return this._name;
                }
                else if (Checked)
                {
                    if (this._touched)
                    {
                        return _name;
                    }
                    else
                    {
                        return this._loginProperties.LoginName;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                // Only a real change counts, and changes made while the login properties report
                // LoadingIndicator do not mark the row as touched.
                if (this._name != value)
                {
                    this._name = value;
                    if (!this._loginProperties.LoadingIndicator)
                    {
                        _touched = true;
                    }
                }
            }
        }
        /// <summary>
        /// User mapping user name backing field.
        /// </summary>
        private string _name = string.Empty;

        /// <summary>
        /// User name field. 
        /// This field used for Original name saving.
        /// </summary>
        public string name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
            }
        }

        /// <summary>
        /// Original name backing field
        /// </summary>
        private string _nameOriginal = string.Empty;

        /// <summary>
        /// User Mapping original name property.
        /// </summary>
        public string NameOriginal
        {
            get
            {
                return this._nameOriginal;
            }
            set
            {
                this._nameOriginal = value;
            }
        }

        /// <summary>
        /// User name mapped in database.
        /// Checked column value.
        /// </summary>
        public bool Checked
        {
            get
            {
                //Set PUBLIC always checked.
                if (string.IsNullOrEmpty(this.DatabaseName)
                    && string.Compare(this.Name, ConstStrings.PUBLIC_ROLE) == 0)
                {
                    return true;
                }

                return this._checked;
            }
            set
            {
                this._checked = value;
            }
        }

        /// <summary>
        /// Roles list collection.
        /// </summary>
        public List<UserMapClass> RolesList
        {
            get
            {
                return _rolesList;
            }
            set
            {
                _rolesList = value;
            }
        }

        /// <summary>
        /// Read roles values from table if right database is input.
        /// </summary>
        public void ReadRoles()
        {
            // Without a Trl there is no connection to query, so the list is left as it is.
            if (this._loginProperties == null || this._loginProperties.Trl == null)
            {
                return;
            }

            // Role rows have no database of their own and never load roles.
            if (string.IsNullOrEmpty(this.DatabaseName))
            {
                return;
            }

            //Create new collection
            if (this.RolesList == null)
            {
                this.RolesList = new List<UserMapClass>();
            }
            else
            {
                this.RolesList.Clear();
            }

            //Obtain user associated roles for a database.
            Dictionary<string, string> userRoles = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(this.NameOriginal))
            {
                LoginDBRolesTrl loginDBRolesTrl = LoginDBRolesTrl.GetTrl(this._loginProperties.Trl.Connection, this._loginProperties.LoginName);
                userRoles = loginDBRolesTrl.GetRoles();
            }

            TrlCollection trlcollection = RoleListTrl.GetDBRoleList(this._loginProperties.Trl.Connection, this.DatabaseName);
            foreach (RoleTrl roletrl in trlcollection)
            {
                UserMapClass item = new UserMapClass(_loginProperties);
                // Setting DatabaseName before Name keeps the Name getter on the role-row branch.
                // This setter can mark the item as touched unless LoadingIndicator is set.
                item.DatabaseName = string.Empty;
                item.Name = roletrl.Parser.DatabaseObject;

                //Set check state of the list.
                if (userRoles.ContainsKey(this.DatabaseName))
                {
                    // The role map holds one string per database, the roles joined with the list
                    // separator, so it is split back into the role names before the test.
                    item.Checked = System.Array.IndexOf(userRoles[this.DatabaseName].Split(new string[] { System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator + " " }, System.StringSplitOptions.None), item.Name) >= 0;
                }

                this.RolesList.Add(item);
            }

            return;
        }

        /// <summary>
        /// Refreshing roles list.
        /// </summary>
        public void RefreshRoles()
        {
            if (_loginProperties == null || _loginProperties.Trl == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(DatabaseName))
            {
                return;
            }

            if (this.RolesList == null)
            {
                //We can't refresh null list
                return;
            }

            //Update cached TRL
            RoleListTrl roleListTrl = RoleListTrl.GetRoleListTrl(_loginProperties.Trl.Connection, this.DatabaseName);
            // The cached role list is invalidated first so GetDBRoleList reads current roles.
            roleListTrl.InvalidateCache();

            TrlCollection trlcollection = RoleListTrl.GetDBRoleList(_loginProperties.Trl.Connection, DatabaseName);
            List<string> roles = new List<string>();
            foreach (RoleTrl roletrl in trlcollection)
            {
                roles.Add(roletrl.Parser.DatabaseObject);
            }

            List<string> curRoles = new List<string>();
            foreach (UserMapClass temp in RolesList)
            {
                curRoles.Add(temp.Name);
            }

            foreach (string role in roles)
            {
                if (curRoles.Contains(role))
                {
                    continue;
                }

                //Roles will be refreshed for line without role so Role ois empty
                UserMapClass item = new UserMapClass(_loginProperties);
                item.DatabaseName = string.Empty;
                item.Name = role;

                RolesList.Add(item);
            }

            // Each role that is gone is removed once, at its first position; a name listed twice
            // loses only one row per pass.
            foreach (string curRole in curRoles)
            {
                if (roles.Contains(curRole))
                {
                    continue;
                }

                int delIndex = -1;
                for (int i = 0; i < RolesList.Count; i++)
                {
                    if (RolesList[i].Name == curRole)
                    {
                        delIndex = i;
                        break;
                    }
                }

                if (delIndex >= 0)
                {
                    RolesList.RemoveAt(delIndex);
                }
            }

            return;
        }

        /// <summary>
        /// Reading role state function.
        /// </summary>
        /// <param name="roleName">Role name.</param>
        /// <returns>Role name checked state.</returns>
        public bool ReadRoleState(string roleName)
        {
            if (RolesList == null || RolesList.Count < 1)
            {
                return false;
            }

            foreach (UserMapClass item in RolesList)
            {
                // Role names are compared case-sensitively; an unknown role reads as unchecked.
                if (string.Compare(item.Name, roleName) == 0)
                {
                    return item.Checked;
                }
            }

            return false;
        }

        /// <summary>
        /// Setting new role state.
        /// </summary>
        /// <param name="roleName">Role name.</param>
        /// <param name="newState">New checked state for the role.</param>
        public void SetRoleState(string roleName, bool newState)
        {
            if (RolesList == null || RolesList.Count < 1)
            {
                return;
            }

            foreach (UserMapClass item in RolesList)
            {
                // Only the first row with a matching name is updated; an unknown role is ignored.
                if (string.Compare(item.Name, roleName) == 0)
                {
                    item.Checked = newState;
                    break;
                }
            }

            return;
        }
    }
}
