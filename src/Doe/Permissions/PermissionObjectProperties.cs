/*
 * Models one permission on an object as three linked flags (grant, grant with grant option, and
 * deny), plus an optional list of per-column flags. The Grant, With_Grant and Deny setters keep
 * the flags consistent: with-grant implies grant, grant clears deny, and deny clears both. The Sub
 * properties show the same flags as check-edit values that turn Grayed when columns carry the
 * matching flag. Setting one of them to a non-Grayed value first clears every column flag, so
 * object and column permissions are not set at once. Both SetValue overloads write the fields
 * directly, outside those rules.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Doe.Common.Enums;

namespace Quest.Toad.SqlServer.Doe.Permissions {
    public sealed class PermissionObjectProperties {

        private string _permissionName;
        private string _permissionType;
        private string _permissionGrantor;
        private Boolean _grant;
        private Boolean _with_grant;
        private Boolean _deny;

        private List<ColumnProperties> _columns;

        /// <summary>
        /// Leaving Columns null makes every column check return false and the cleanup do nothing,
        /// so the Sub values follow only the object flags and Countcolumns is 0.
        /// </summary>
        public PermissionObjectProperties() {
            Columns = null; //important so we not add columns for object
        }

        public String PermissionName {
            get { return _permissionName; }
            set { _permissionName = value; }
        }

        public String PermissionType {
            get { return _permissionType; }
            set { _permissionType = value; }
        }

        public String PermissionGrantor {
            get { return _permissionGrantor; }
            set { _permissionGrantor = value; }
        }

        public EnumCheckEditValue SubGrant {

            // Grayed wins when any column has grant or with-grant. When columns hold only deny
            // flags, the result is the converted false. Otherwise it is grant or with-grant at
            // object level, so with-grant alone also shows as granted.
            get {
                if (columnPermissionsGrantIsOn || columnPermissionsWithGrantIsOn) {
                    return EnumCheckEditValue.Grayed;
                } else if (this.columnPermissionsIsOn) {
                    return false.ConvertToEnumCheckEditValue();
                } else {
                    return (_grant || _with_grant).ConvertToEnumCheckEditValue();
                }
            }

            set {
                // A Grayed value is ignored. Any other value wipes the column flags and then sets
                // grant only for Checked; unchecking also drops with-grant, and checking drops
                // deny.
                if (value != EnumCheckEditValue.Grayed) {
                    columnsPermissionCleanup();
                    _grant = (value == EnumCheckEditValue.Checked);
                    if (_grant == false)
                        _with_grant = false;
                    if (_grant == true)
                        _deny = false;
                }
            }
        }

        /// <summary>
        /// Clears all three flags on every column but keeps the columns in the list.
        /// </summary>
        private void columnsPermissionCleanup() {
            if (Columns != null)
                foreach (ColumnProperties cp in this.Columns) {
                    cp.Grant = false;
                    cp.With_Grant = false;
                    cp.Deny = false;
                }
        }

        /// <summary>
        /// True when at least one column has any flag set; the Sub getters test it after their own
        /// Grayed check, so there it marks columns carrying only other kinds of flag.
        /// </summary>
        private bool columnPermissionsIsOn {
            get {
                if (Columns == null)
                    return false;
                Int32 grantTrue = 0;
                Int32 with_grantTrue = 0;
                Int32 denyTrue = 0;
                foreach (ColumnProperties colprop in this.Columns)
                {
                    if (colprop.Grant)
                        grantTrue += 1;
                    if (colprop.With_Grant)
                        with_grantTrue += 1;
                    if (colprop.Deny)
                        denyTrue += 1;
                }
                if (grantTrue > 0 || with_grantTrue > 0 || denyTrue > 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Counts with-grant columns too, matching SubGrant, which reports grant or with-grant.
        /// </summary>
        private bool columnPermissionsGrantIsOn
        {
            get
            {
                if (Columns == null)
                    return false;
                Int32 grantTrue = 0;
                Int32 with_grantTrue = 0;
                foreach (ColumnProperties colprop in this.Columns)
                {
                    if (colprop.Grant)
                        grantTrue += 1;
                    if (colprop.With_Grant)
                        with_grantTrue += 1;
                }
                if (grantTrue > 0 || with_grantTrue > 0)
                    return true;
                else
                    return false;
            }
        }

        private bool columnPermissionsWithGrantIsOn
        {
            get
            {
                if (Columns == null)
                    return false;
                Int32 with_grantTrue = 0;
                foreach (ColumnProperties colprop in this.Columns)
                {
                    if (colprop.With_Grant)
                        with_grantTrue += 1;
                }
                if (with_grantTrue > 0)
                    return true;
                else
                    return false;
            }
        }
        private bool columnPermissionsDenyIsOn
        {
            get
            {
                if (Columns == null)
                    return false;
                Int32 denyTrue = 0;
                foreach (ColumnProperties colprop in this.Columns)
                {
                    if (colprop.Deny)
                        denyTrue += 1;
                }
                if (denyTrue > 0)
                    return true;
                else
                    return false;
            }
        }
        public EnumCheckEditValue Sub_With_Grant
        {

            // Grayed only for a column with-grant. A column with just grant or deny makes this
            // false; for example, one column with Grant set gives SubGrant Grayed but
            // Sub_With_Grant false.
            get
            {
                if (columnPermissionsWithGrantIsOn)
                {
                    return EnumCheckEditValue.Grayed;
                }
                else if (this.columnPermissionsIsOn)
                {
                    return false.ConvertToEnumCheckEditValue();
                }
                else
                {
                    return _with_grant.ConvertToEnumCheckEditValue();
                }
            }

            set
            {
                // Checking sets grant too, which clears deny. Unchecking clears only with-grant
                // and leaves grant as it was; if grant is still on, deny is cleared again.
                if (value != EnumCheckEditValue.Grayed)
                {
                    columnsPermissionCleanup();
                    _with_grant = (value == EnumCheckEditValue.Checked);
                    if (_with_grant == true)
                        _grant = true;
                    if (_grant == true)
                        _deny = false;
                }
            }
        }
        public EnumCheckEditValue SubDeny
        {

            get
            {
                // Same pattern on deny: Grayed when any column denies, false when columns carry
                // only grant flags, otherwise the object deny flag.
                if (columnPermissionsDenyIsOn)
                {
                    return EnumCheckEditValue.Grayed;
                }
                else if (this.columnPermissionsIsOn)
                {
                    return false.ConvertToEnumCheckEditValue();
                }
                else
                {
                    return _deny.ConvertToEnumCheckEditValue();
                }
            }

            set
            {
                // Checking deny clears grant and with-grant; unchecking clears only deny.
                if (value != EnumCheckEditValue.Grayed)
                {
                    columnsPermissionCleanup();
                    _deny = (value == EnumCheckEditValue.Checked);
                    if (_deny == true)
                    {
                        _grant = false;
                        _with_grant = false;
                    }
                }
            }
        }
        public Boolean Grant {
            

            get { return _grant; }
            // Same rules as the SubGrant setter, but column flags are left alone.
            set {
                _grant = value;
                if (_grant == false)
                    _with_grant = false;
                if (_grant == true)
                    _deny = false;
            }
        }

        public Boolean With_Grant {
            

            get { return _with_grant; }

            // Setting false leaves grant as it is; setting true forces grant on and deny off.
            set {
                _with_grant = value;
                if (_with_grant == true) {
                    _grant = true;
                    _deny = false;
                }
            }
        }

        public Boolean Deny {
            

            get { return _deny; }
            set {
                _deny = value;
                if (_deny == true) {
                    _grant = false;
                    _with_grant = false;
                }
            }
        }

        /// <summary>
        /// Stores the three values unchanged, so combinations the setters would not produce, such
        /// as grant together with deny, are kept as given.
        /// </summary>
        public void SetValue(Boolean grant, Boolean with_grant, Boolean deny) {
            _grant = grant;
            _with_grant = with_grant;
            _deny = deny;
        }

        /// <summary>
        /// actadd picks granted or not; actmod then means with-grant when granted and deny when
        /// not. Trace: (true, true) gives grant and with-grant; (true, false) gives grant only;
        /// (false, true) gives deny only; (false, false) gives nothing.
        /// </summary>
        public void SetValue(Boolean actadd, Boolean actmod) {
            _grant = actadd;
            _with_grant = (actadd == true) ? actmod : false;
            _deny = (actadd == true) ? false : actmod;
        }

        /// <summary>
        /// Hidden from property browsers that honour BrowsableAttribute; null means the permission
        /// has no column-level part.
        /// </summary>
        [Browsable(false)]
        public List<ColumnProperties> Columns {
            get { return _columns; }
            set { _columns = value; }
        }

        /// <summary>
        /// Returns 0 rather than failing when Columns is null.
        /// </summary>
        [Browsable(false)]
        public Int32 Countcolumns
        {
            get {
                if (Columns != null)
                    return Columns.Count;
                else
                    return 0;
            }
        }
    }
}
