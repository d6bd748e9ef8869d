/*
 * Holds whether one alert notifies an operator, and by which methods (email, net send, pager), as
 * a target and an original value kept by the generic base class. GetScript compares the two and
 * writes an msdb sp_add_notification, sp_update_notification or sp_delete_notification call.
 * CreateNotifications reports change events for the affected alerts. SetUseAsNew clears the
 * original notification flags. InvalidateOwnTrls drops the cached operator-alerts list after a
 * script has run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Quest.Toad.Util;
using Quest.Toad.Doe;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.Notification;
using Quest.Toad.SqlServer.Trl.Alerts;
using Quest.Toad.SqlServer.Trl.Operators;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.Common;

namespace Quest.Toad.SqlServer.Doe.Operators
{
    /// <summary>
    /// The base class stores Target and Original. IsCreateOrAlterNeed compares them with !=, so the
    /// struct type must define that operator.
    /// </summary>
    public sealed class AlertUseOperatorProperties : ObjectUseOperatorProperties<AlertUseOperatorPropertiesStruct>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AlertUseOperatorProperties(EnumActionType actionType, AlertUseOperatorPropertiesStruct alertUseOperatorPropertiesStruct) :
            base(actionType, alertUseOperatorPropertiesStruct)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public AlertUseOperatorProperties(EnumActionType actionType) :
            base(actionType)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public AlertUseOperatorProperties()
        {
        }

        #region Inherited members

        /// <summary>
        /// Structure AlertUseOperatorPropertiesStructVal
        /// </summary>
        [Browsable(false)]
        public AlertUseOperatorPropertiesStruct AlertUseOperatorPropertiesStructVal
        {
            get
            {
                // Passes straight through to the base Target; Browsable(false) keeps it out of
                // property grids.
                return base.Target;
            }
            set
            {
                base.Target = value;
            }
        }

        /// <summary>
        /// Structure AlertUseOperatorPropertiesStructOriginal
        /// </summary>
        [Browsable(false)]
        public AlertUseOperatorPropertiesStruct AlertUseOperatorPropertiesStructOriginal
        {
            get
            {
                // Passes straight through to the base Original, which is the state GetScript
                // compares against to choose add, update or delete.
                return base.Original;
            }
            set
            {
                base.Original = value;
            }
        }

        #endregion

        #region Set / Get values

        /// <summary>
        /// Name of Alert
        /// </summary>
        public string AlertName
        {
            get
            {
                // Reads and writes go to _tvalueTarget, the base field behind Target.
                return _tvalueTarget.AlertName;
            }
            set
            {
                // The setter writes only when the value differs, so setting an equal value leaves
                // the target untouched.
                if (_tvalueTarget.AlertName != value)
                {
                    _tvalueTarget.AlertName = value;
                }
            }
        }

        /// <summary>
        /// Use email
        /// </summary>
        public bool UseEmail
        {
            get
            {
                return _tvalueTarget.UseEmail;
            }
            set
            {
                if (_tvalueTarget.UseEmail != value)
                {
                    _tvalueTarget.UseEmail = value;
                }
            }
        }

        /// <summary>
        /// Use netsend
        /// </summary>
        public bool UseNetSend
        {
            get
            {
                return _tvalueTarget.UseNetSend;
            }
            set
            {
                if (_tvalueTarget.UseNetSend != value)
                {
                    _tvalueTarget.UseNetSend = value;
                }
            }
        }

        /// <summary>
        /// Use email pager
        /// </summary>
        public bool UseEmailPager
        {
            get
            {
                return _tvalueTarget.UseEmailPager;
            }
            set
            {
                if (_tvalueTarget.UseEmailPager != value)
                {
                    _tvalueTarget.UseEmailPager = value;
                }
            }
        }

        /// <summary>
        /// Sets param UseEmailOriginal of Origianal value with current value 
        /// </summary>
        private bool UseEmailOriginal
        {
            // Unlike the other two original flags this one is private; the static SetUseAsNew in
            // this class can still reach it.
            get
            {
                return _tvalueOriginal.UseEmail;
            }
            set
            {
                if (_tvalueOriginal.UseEmail != value)
                {
                    _tvalueOriginal.UseEmail = value;
                }
            }
        }

        /// <summary>
        /// Sets param UseNetSendOriginal of Origianal value with current value 
        /// </summary>
        public bool UseNetSendOriginal
        {
            get
            {
                return _tvalueOriginal.UseNetSend;
            }
            set
            {
                if (_tvalueOriginal.UseNetSend != value)
                {
                    _tvalueOriginal.UseNetSend = value;
                }
            }
        }

        /// <summary>
        /// Sets param UseEmailPagerOriginal of Origianal value with current value 
        /// </summary>
        public bool UseEmailPagerOriginal
        {
            get
            {
                return _tvalueOriginal.UseEmailPager;
            }
            set
            {
                if (_tvalueOriginal.UseEmailPager != value)
                {
                    _tvalueOriginal.UseEmailPager = value;
                }
            }
        }

        #endregion

        #region Set As New

        /// <summary>
        /// Sets param Original with the specified values
        /// </summary>
        /// <param name="alertUseOperatorProperties">Structure of AlertUseOperatorProperties</param>
        public static bool SetUseAsNew(AlertUseOperatorProperties alertUseOperatorProperties)
        {
            // Clears each original notification flag that is set and reports whether any was set.
            // For example, original email on, net send off and pager on: both set flags are
            // cleared and true is returned; all off returns false. Original UseOperator is not
            // touched.
            bool rv = false;

            #region Set UseEmail option

            if (alertUseOperatorProperties.UseEmailOriginal == true)
            {
                alertUseOperatorProperties.UseEmailOriginal = false;
                rv = true;
            }

            #endregion

            #region Set UseNetSend option

            if (alertUseOperatorProperties.UseNetSendOriginal == true)
            {
                alertUseOperatorProperties.UseNetSendOriginal = false;
                rv = true;
            }

            #endregion

            #region Set UseEmailPager option

            if (alertUseOperatorProperties.UseEmailPagerOriginal == true)
            {
                alertUseOperatorProperties.UseEmailPagerOriginal = false;
                rv = true;
            }

            #endregion

            return rv;
        }

        #endregion

        #region Parse section

        /// <summary>
        /// Returns string representation of a AlertUseOperatorPropertiesStruct
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Displays as the target alert name.
            return this.AlertName;
        }

        /// <summary>
        /// Returns the script that adds, updates or deletes the notification
        /// </summary>
        /// <returns>String script</returns>
        public string GetScript(string sOperatorName, StringBuilder sbScript)
        {
            // If the caller passes a builder, the script is added to it and null is returned;
            // otherwise a new builder is used and its text returned. Exceptions are reported
            // instead of thrown, and any text built so far is still returned.
            var sb = sbScript ?? new StringBuilder();
            try
            {
                GetScript(sOperatorName, this, sb);
            }
            catch (Exception ex)
            {
                NotificationManager.Exception(this, ex, true);
            }

            return sbScript == null ? sb.ToString() : null;
        }

        /// <summary>
        /// Returns the script that adds, updates or deletes the notification
        /// </summary>
        /// <returns>String script</returns>
        public static string GetScript(string sOperatorName, AlertUseOperatorProperties alertUseOperatorProperties, StringBuilder sbScript)
        {
            // Same return rule as the instance overload, but exceptions are not caught here.
            StringBuilder sb = sbScript == null ? new StringBuilder() : sbScript;

            // Nothing is written when target and original are equal.
            if (alertUseOperatorProperties.IsCreateOrAlterNeed())
            {
                // Target uses the operator: add or update. Target does not but original did:
                // delete. Neither does: nothing is written.
                if (alertUseOperatorProperties.AlertUseOperatorPropertiesStructVal.UseOperator)
                {
                    // The method mask starts as Email or None and then gains NetSend and
                    // EmailPager by bitwise OR. Email plus pager, for example, gives Email |
                    // EmailPager, which is written as its integer value.
                    EnumNotificationMethods nMethod = alertUseOperatorProperties.AlertUseOperatorPropertiesStructVal.UseEmail ==
                        true ? EnumNotificationMethods.Email : EnumNotificationMethods.None;

                    if (alertUseOperatorProperties.AlertUseOperatorPropertiesStructVal.UseNetSend)
                    {
                        nMethod |= EnumNotificationMethods.NetSend;
                    }

                    if (alertUseOperatorProperties.AlertUseOperatorPropertiesStructVal.UseEmailPager)
                    {
                        nMethod |= EnumNotificationMethods.EmailPager;
                    }

                    // Update when the original already notified this operator, otherwise add.
                    if (alertUseOperatorProperties.AlertUseOperatorPropertiesStructOriginal.UseOperator)
                    {
                        sb.Append("EXEC [msdb].[dbo].[sp_update_notification] ");
                    }
                    else
                    {
                        sb.Append("EXEC [msdb].[dbo].[sp_add_notification] ");
                    }

                    // The alert name is passed as the first positional argument and the operator
                    // by name. Both go through DuplicateQuotas before being placed inside N'...'
                    // literals.
                    sb.AppendFormat("N'{0}', @operator_name=N'{1}', @notification_method={2}",
                        DoeUtils.DuplicateQuotas(alertUseOperatorProperties.AlertName),
                        DoeUtils.DuplicateQuotas(sOperatorName),
                        (int)nMethod);
                    // Each statement ends with a semicolon and is followed by whatever batch
                    // separator ScriptUtils adds for the current ScriptOptions.
                    sb.AppendLine(";");

                    ScriptUtils.AppendGoCommand(sb, alertUseOperatorProperties.ScriptOptions);
                }
                else if (alertUseOperatorProperties.AlertUseOperatorPropertiesStructOriginal.UseOperator)
                {
                    // The delete call names both parameters and sends no method mask.
                    sb.AppendFormat("EXEC [msdb].[dbo].[sp_delete_notification] @alert_name=N'{0}', @operator_name=N'{1}'",
                        DoeUtils.DuplicateQuotas(alertUseOperatorProperties.AlertName),
                        DoeUtils.DuplicateQuotas(sOperatorName));
                    sb.AppendLine(";");

                    ScriptUtils.AppendGoCommand(sb, alertUseOperatorProperties.ScriptOptions);
                }
            }

            return sbScript == null ? sb.ToString() : null;
        }

        /// <summary>
        /// Refreshes inner lists after performing a script
        /// </summary>
        /// <param name="connection">Connection</param>
        public static void InvalidateOwnTrls(IConnection connection)
        {
            // Clears the cached operator-alerts list for the connection so its next read loads
            // fresh data after the script.
            ITrl lstOperatorAlertsTrl = OperatorAlertsListTrl.GetOperatorAlertsListTrl(connection);
            Cache.LiveCache.InvalidateCache(lstOperatorAlertsTrl.Location, true);
        }

        /// <summary>
        /// Checks whether it is need to do create or alert notification with specific operators
        /// </summary>
        /// <returns></returns>
        private bool IsCreateOrAlterNeed()
        {
            // Any difference between target and original, including the alert name or a single
            // flag, counts as a change.
            return this.AlertUseOperatorPropertiesStructVal != this.AlertUseOperatorPropertiesStructOriginal;
        }

        #endregion

        #region Notifications part

        /// <summary>
        /// Creates list of notification infos for the affected alerts
        /// </summary>
        /// <param name="connection">Connection</param>
        /// <returns>List of NotificationInfo items</returns>
        public NotificationInfoCollection CreateNotifications(IConnection connection)
        {
            // Stays empty when nothing changed, so callers always get a collection and never null.
            NotificationInfoCollection nInfoCol = new NotificationInfoCollection();

            if (IsCreateOrAlterNeed())
            {
                // A changed event is raised for the target alert when its object can be obtained.
                ITrl alertsNoficationTrl = AlertTrl.GetAlertTrl(connection, this.Target.AlertName);
                NotificationInfo nInfo = null;

                if (alertsNoficationTrl != null)
                {
                    nInfo = new NotificationInfo(ObjectActivity.DBObjectChanged, alertsNoficationTrl);
                }

                if (nInfo != null)
                {
                    nInfoCol = new NotificationInfoCollection(new NotificationInfo[] { nInfo });
                }

                // If the alert name changed, the original alert also gets a changed event. For
                // example, moving the notification from alert A to alert B yields two events.
                if (DoeUtils.CompareDBObjectsNames(this.Target.AlertName, this.Original.AlertName) != 0)
                {
                    alertsNoficationTrl = AlertTrl.GetAlertTrl(connection, this.Original.AlertName);

                    if (alertsNoficationTrl != null)
                    {
                        nInfo = new NotificationInfo(ObjectActivity.DBObjectChanged, alertsNoficationTrl);
                        if (nInfo != null)
                        {
                            nInfoCol.Add(nInfo);
                        }
                    }
                }
            }

            return nInfoCol;
        }

        #endregion
    }
}
