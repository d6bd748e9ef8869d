using System;

namespace Quest.Toad.SqlServer.Doe.Permissions
{
    /// <summary>
    /// The grant, with-grant and deny flags of one permission on one column of a table or view,
    /// for one principal. Granting with grant option grants; denying clears both grants, and
    /// granting clears the deny.
    /// </summary>
    public sealed class ColumnProperties
    {
        private string _columnName;
        private string _tableName;
        private string _principalName;
        private string _permissionName;
        private string _permissionType;
        private string _grantor;
        private Boolean _grant;
        private Boolean _with_grant;
        private Boolean _deny;

        public String ColumnName
        {
            get { return _columnName; }
            set { _columnName = value; }
        }

        public String TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        public String PrincipalName
        {
            get { return _principalName; }
            set { _principalName = value; }
        }

        /// <summary>
        /// The permission's display name.
        /// </summary>
        public String PermissionName
        {
            get { return _permissionName; }
            set { _permissionName = value; }
        }

        /// <summary>
        /// The permission as the server names it (SELECT, UPDATE, REFERENCES).
        /// </summary>
        public String PermissionType
        {
            get { return _permissionType; }
            set { _permissionType = value; }
        }

        public String Grantor
        {
            get { return _grantor; }
            set { _grantor = value; }
        }

        public Boolean Grant
        {
            get { return _grant; }
            set
            {
                _grant = value;
                if (value)
                {
                    _deny = false;
                }
                else
                {
                    _with_grant = false;
                }
            }
        }

        public Boolean With_Grant
        {
            get { return _with_grant; }
            set
            {
                _with_grant = value;
                if (value)
                {
                    _grant = true;
                    _deny = false;
                }
            }
        }

        public Boolean Deny
        {
            get { return _deny; }
            set
            {
                _deny = value;
                if (value)
                {
                    _grant = false;
                    _with_grant = false;
                }
            }
        }

        /// <summary>
        /// Sets the three flags as the server reports them.
        /// </summary>
        public void SetValue(Boolean grant, Boolean with_grant, Boolean deny)
        {
            _grant = grant;
            _with_grant = with_grant;
            _deny = deny;
        }
    }
}
