/*
 * Holds one operator's notification flags (email, net send, pager) for an alert and turns changes
 * to them into a T-SQL call to a msdb notification procedure. Each parameterised constructor sets
 * the current flags and a snapshot copy in _origOperInfo. Callers then edit the flags through the
 * properties and call GetScript. GetScript compares the current flags with the snapshot through
 * the overloaded == operator. The action type decides whether the snapshot starts empty or mirrors
 * the starting flags, and so which SQL procedure is chosen.
 */
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Alerts
{
    public sealed class OperatorInfo : BaseGlobalizedObject
    {
        #region constructors
        
        /// <summary>
        /// Leaves every flag false and _origOperInfo null. IsOperatorChanged on such an instance is
        /// therefore true, because == returns false when only one side is null.
        /// </summary>
        public OperatorInfo()
        {
            this._operatorName = string.Empty;
        }

        /// <summary>
        /// Current flags and snapshot both start all false, so GetScript returns an empty string
        /// until a caller sets at least one flag.
        /// </summary>
        public OperatorInfo(string operatorName, EnumActionType actionType)
        {
            this._actionType = actionType;
            OperatorInfo operInfo = new OperatorInfo();
            this._origOperInfo = operInfo;
            // The chained assignment gives the snapshot and this instance the same name.
            this._origOperInfo.OperatorName =
                this._operatorName = operatorName;

            this._origOperInfo.Email =
                this._email = false;

            this._origOperInfo.Netsend =
                this._netSend = false;
        
            this._origOperInfo.Pager =
                this._pager = false;
	    }

        /// <summary>
        /// With CreateLike the snapshot has no flags, so any flag passed here counts as a change.
        /// Otherwise the snapshot mirrors the arguments, and only later edits count.
        /// </summary>
        public OperatorInfo(string operatorName, bool email, bool netSend, bool pager, EnumActionType actionType)
        {
            this._operatorName = operatorName;

            this._email = email;
            this._netSend = netSend;
            this._pager = pager;

            this._actionType = actionType;
            OperatorInfo operInfo = new OperatorInfo();
            this._origOperInfo = operInfo;
            this._origOperInfo.OperatorName = this._operatorName;
            if (this._actionType == EnumActionType.CreateLike)
            {
                this._origOperInfo.Email =
                    this._origOperInfo.Netsend =
                        this._origOperInfo.Pager = false;
            }
            else
            {
                this._origOperInfo.Email = this._email;
                this._origOperInfo.Netsend = this._netSend;
                this._origOperInfo.Pager = this._pager;
            }  
        }

        #endregion
  
        #region Properties

        public string OperatorName
        {
            get
            {
                return this._operatorName;
            }
            set
            {
                this._operatorName = value;
            }
        }
 
        public bool Email
        {
            get
            {
                return this._email;
            }
            set
            {
                this._email = value;
            }
        }

        public bool Netsend
        {
            get
            {
                return this._netSend;
            }
            set
            {
                this._netSend = value;
            }
        }

        public bool Pager
        {
            get
            {
                return this._pager;
            }
            set
            {
                this._pager = value;
            }
        }

        /// <summary>
        /// Builds a bit mask with email = 1, pager = 2 and net send = 4. For example, email plus
        /// net send gives 1 + 4 = 5. Each flag combination maps to a distinct value from 0 to 7.
        /// </summary>
        public int NotificationMethodValue
        {
            get
            {
                int value = 0;

                if (this.Email)
                {
                    value++;
                }
                if (this.Netsend)
                {
                    value = value + 4;
                }
                if (this.Pager)
                {
                    value = value + 2;
                }
                return value;
            }
        }

        public bool IsOperatorChanged
        {
            get
            {
                // Uses the overloaded operator, so only the three flags are compared. A changed
                // OperatorName alone does not count as a change.
                return this != this._origOperInfo;
            }
        }

        #endregion

        #region Equals, GetHashCode, ==, !=

        /// <summary>
        /// Delegates to the == operator, so equality means equal flags regardless of name or action
        /// type.
        /// </summary>
        public override bool Equals(object obj)
        {
            OperatorInfo operatorInfo = obj as OperatorInfo;
            return (operatorInfo == null) ? false : (operatorInfo == this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The casts to object make the null checks skip this operator and avoid recursing into it.
        /// Two nulls are equal, and exactly one null is unequal.
        /// </summary>
        public static bool operator ==(OperatorInfo lhs, OperatorInfo rhs)
        {
            if ((object)lhs == null && (object)rhs == null)
            {
                return true;
            }
            if ((object)lhs == null || (object)rhs == null)
            {
                return false;
            }
            if (object.ReferenceEquals(lhs, rhs))
            {
                return true;
            }
            // Compares only the flags. The name, action type and snapshot are ignored.
            return lhs._email == rhs._email && lhs._netSend == rhs._netSend && lhs._pager == rhs._pager;
        }

        public static bool operator !=(OperatorInfo lhs, OperatorInfo rhs)
        {
            return !(lhs == rhs);
        }

        #endregion

        #region Public Methods

        public string GetScript(string alertName, IConnection connection)
        {
            string script = string.Empty;

            // When the flags match the snapshot, the method returns an empty string without
            // building anything.
            if (this != this._origOperInfo)
            {
                StringBuilder sbScript = new StringBuilder();
                // Composite format placeholders: {0} is the procedure name, {1} the alert, {2} the
                // operator and {3} the notification method value.
                sbScript.Append(
                "EXEC msdb.dbo.{0}\n"+
                "@alert_name = {1},\n"+
                "@operator_name = {2},\n" +
                "@notification_method = {3}");
                sbScript.AppendLine(";");
                // The template ends with a semicolon line plus whatever
                // ScriptUtils.AppendGoCommand adds for ScriptOptions, before any placeholder is
                // filled.
                ScriptUtils.AppendGoCommand(sbScript, ScriptOptions);
                string template = sbScript.ToString();

                int notificationMethodValue = this.NotificationMethodValue;
                // Distinct flags always give distinct mask values, so one of the three branches
                // below always runs. A snapshot of 0 means add, a current value of 0 means delete,
                // and both non-zero means update. For example, snapshot 1 (email) and current 3
                // (email plus pager) gives sp_update_notification with @notification_method = 3.
                if (this._actionType == EnumActionType.AlterLike)
                {
                    #region Alter type...

                    if (this.NotificationMethodValue != this._origOperInfo.NotificationMethodValue
                        && this._origOperInfo.NotificationMethodValue == 0)
                    {
                        // Example: snapshot 0 and current email plus pager produce
                        // sp_add_notification with a value of 3.
                        script = string.Format(
                            template,
                            "sp_add_notification",
                            DoeUtils.EncloseInScriptString(alertName),
                            DoeUtils.EncloseInScriptString(this._operatorName),
                            notificationMethodValue);
                    }
                    else if (this.NotificationMethodValue != this._origOperInfo.NotificationMethodValue
                        && this._origOperInfo.NotificationMethodValue > 0 && 
                        this.NotificationMethodValue > 0)
                    {
                        script = string.Format(
                            template,
                            "sp_update_notification",
                            DoeUtils.EncloseInScriptString(alertName),
                            DoeUtils.EncloseInScriptString(this._operatorName),
                            notificationMethodValue);
                    }
                    else if (this.NotificationMethodValue != this._origOperInfo.NotificationMethodValue
                        && this.NotificationMethodValue == 0)
                    {
                        // The delete call is formatted from its own literal rather than the
                        // template. It has no @notification_method, no trailing semicolon and no
                        // ScriptUtils addition.
                        script = string.Format(
                            "EXEC msdb.dbo.{0}\n" + 
                            "@alert_name = {1},\n" +
                            "@operator_name = {2}",
                            "sp_delete_notification",
                            DoeUtils.EncloseInScriptString(alertName),
                            DoeUtils.EncloseInScriptString(this._operatorName));
                    }
                    #endregion
                }
                else
                {
                    #region Create type...
                    // On the create path the snapshot is not consulted beyond the change check.
                    // Any non-zero mask adds a notification, and zero yields no script.
                    if (notificationMethodValue > 0)
                    {
                        script = string.Format(
                            template,
                            "sp_add_notification",
                            DoeUtils.EncloseInScriptString(alertName),
                            DoeUtils.EncloseInScriptString(this._operatorName),
                            notificationMethodValue);
                    }
                    else
                    {
                        script = string.Empty;
                    }
                    #endregion
                }
            }

            return script;
        }
        #endregion

        #region Private Fields
        private string _operatorName;
        private bool _email;
        private bool _netSend;
        private bool _pager;
        /// <summary>
        /// The snapshot compared against by IsOperatorChanged and GetScript. Its name is set but
        /// never read, and it is null after the parameterless constructor.
        /// </summary>
        private OperatorInfo _origOperInfo;
        /// <summary>
        /// Selects between the alter branch (AlterLike) and the create branch (any other value) in
        /// GetScript. It also decides how the snapshot is seeded.
        /// </summary>
        private EnumActionType _actionType;
        #endregion
    }
}
