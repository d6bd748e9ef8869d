/*
 * Holds the response options of a SQL Server Agent alert for a property grid: which notifications
 * include the error text, the delay between responses and the notification message. The three
 * include flags map to and from one bit value. The delay is split into minutes and seconds, each
 * edited through a drop-down EditorData. For action types other than Create, the full constructor
 * keeps a Clone as a baseline. The three *Changed properties compare with that baseline when the
 * action type is the enum's default value. For other action types they only test for a nonzero or
 * nonempty value.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Converters;
using Quest.Toad.SqlServer.Doe.Common.Editors;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Common.TimeEditor;

namespace Quest.Toad.SqlServer.Doe.Alerts
{
    public sealed class AlertOptions : BaseGlobalizedObject, ICloneable
    {
        /// <summary>
        /// Category and job ID are set only by the full constructor or their setters; a Clone
        /// leaves them empty.
        /// </summary>
        private string _category_name = string.Empty;
        private string _jobID = string.Empty;
        private bool _email;
        private bool _pager;
        private bool _netSend;
        /// <summary>
        /// The delay is kept as separate minute and second parts, and DelayBetweenResponsesInSec
        /// combines them again.
        /// </summary>
        private int _minDelay;
        private int _secDelay;
        private string _notificationMessage;
        private EnumActionType _actionType;
        /// <summary>
        /// Baseline for the *Changed properties; set only by the full constructor when actionType
        /// is not Create, otherwise null.
        /// </summary>
        private AlertOptions _origAlertOptions;

        /// <summary>
        /// Created lazily by the MinDelay and SecDelay getters, then updated in place by their
        /// setters.
        /// </summary>
        private EditorData _minEditor;
        private EditorData _secEditor;

        public AlertOptions()
        {
            _email = false;
            _pager = false;
            _netSend = false;
            _minDelay = 0;
            _secDelay = 0;
            _notificationMessage = string.Empty;
            _actionType = EnumActionType.Create;

            DefaultVisible = true;
            DefaultEditable = true;
        }

        // includeEventDescriptionValue value:
        //   7 - include in email, pager, netsend
        //   6 - include in pager, netsend
        //   5 - include in email, netsend
        //   4 - include in netsend
        //   3 - include in email, pager
        //   2 - include in pager
        //   1 - include in email
        //   0 - none
        public AlertOptions(int includeEventDescriptionValue, string notificationMessage,
            int delay, string category_name, string jobID, EnumActionType actionType)
        {
            // Values the switch does not handle, including 0, leave all three flags false, because
            // the fields still hold their defaults at this point.
            IncludeEventDescriptionValue = includeEventDescriptionValue;
            _notificationMessage = notificationMessage;

            // The seconds count is split into TimeSpan components: 125 gives 2 minutes and 5
            // seconds. The hours component is not kept, so 3725 also gives 2 minutes and 5
            // seconds.
            var parsedDelay = new TimeSpan(0, 0, delay);

            _minDelay = parsedDelay.Minutes;
            _secDelay = parsedDelay.Seconds;

            _category_name = category_name;
            _jobID = jobID;
            _actionType = actionType;
            // The clone is taken after every field is assigned, so the baseline holds the loaded
            // values.
            if (_actionType != EnumActionType.Create)
                _origAlertOptions = (AlertOptions)Clone();

            DefaultVisible = true;
            DefaultEditable = true;
        }

        /// <summary>
        /// Copies only the flags, delays, message and action type. The copy gets empty category and
        /// job ID, null editors and no baseline of its own, and DefaultVisible and DefaultEditable
        /// are not assigned.
        /// </summary>
        public AlertOptions(AlertOptions alertOptions)
        {
            _email = alertOptions._email;
            _netSend = alertOptions._netSend;
            _pager = alertOptions._pager;
            _minDelay = alertOptions._minDelay;
            _secDelay = alertOptions._secDelay;
            _notificationMessage = alertOptions._notificationMessage;
            _actionType = alertOptions._actionType;
        }

        [GlobalizedCategory(" Include Alert Error Text in")]
        [GlobalizedName("Email")]
        [PropertyOrder(10)]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool Email
        {
            get { return _email; }
            set { _email = value; }
        }

        [GlobalizedCategory(" Include Alert Error Text in")]
        [GlobalizedName("Pager")]
        [PropertyOrder(20)]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool Pager
        {
            get { return _pager; }
            set { _pager = value; }
        }

        [GlobalizedCategory(" Include Alert Error Text in")]
        [GlobalizedName("Net send")]
        [PropertyOrder(30)]
        [TypeConverter(typeof(BoolConverter))]
        [Editor(typeof(BoolEditor), typeof(UITypeEditor))]
        public bool Netsend
        {
            get { return _netSend; }
            set { _netSend = value; }
        }

        [GlobalizedCategory("Delay Between Responses")]
        [GlobalizedName("Minutes")]
        [PropertyOrder(40)]
        [TypeConverter(typeof(MinuteValueTypeConverter))]
        [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public EditorData MinDelay
        {
            set
            {
                // The grid passes the chosen value as a string; Int32.Parse throws on text that is
                // not a whole number.
                int newVal = Int32.Parse((string)value.ObjectValue);
                if (_minDelay != newVal)
                {
                    _minDelay = newVal;
                    // Writing into _minEditor relies on the getter having created it first; when
                    // the value is unchanged, the editor is left untouched.
                    _minEditor.ObjectValue = _minEditor.ToStringValue = _minDelay.ToString();
                }
            }
            get
            {
                // The editor is built once from the current minutes and then reused, so later
                // changes reach it only through the setter.
                if (_minEditor == null)
                    _minEditor = CreateEditor(_minDelay.ToString());
                return _minEditor;
            }
        }

        [GlobalizedCategory("Delay Between Responses")]
        [GlobalizedName("Seconds")]
        [PropertyOrder(50)]
        [TypeConverter(typeof(SecondValueTypeConverter))]
        [Editor(typeof(DropDownEditorSimple), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        public EditorData SecDelay
        {
            set
            {
                int newVal = Int32.Parse((string)value.ObjectValue);
                if (_secDelay != newVal)
                {
                    _secDelay = newVal;
                    _secEditor.ObjectValue = _secEditor.ToStringValue = _secDelay.ToString();
                }
            }
            get
            {
                if (_secEditor == null)
                    _secEditor = CreateEditor(_secDelay.ToString());
                return _secEditor;
            }
        }

        /// <summary>
        /// 2 minutes and 5 seconds give 2 * 60 + 5 = 125.
        /// </summary>
        [Browsable(false)]
        public int DelayBetweenResponsesInSec
        {
            get { return _minDelay * 60 + _secDelay; }
        }

        [Browsable(false)]
        public string CategoryName
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _category_name; }
            [System.Diagnostics.DebuggerStepThrough]
            set { _category_name = value; }
        }

        [Browsable(false)]
        public string JobID
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _jobID; }
            [System.Diagnostics.DebuggerStepThrough]
            set { _jobID = value; }
        }

        [Browsable(false)]
        public int IncludeEventDescriptionValue
        {
            get
            {
                // Email counts 1, Pager 2 and Netsend 4, so Email together with Netsend gives 5.
                int retVal = 0;
                if (Email)
                    retVal++;
                if (Netsend)
                    retVal += 4;
                if (Pager)
                    retVal += 2;
                return retVal;
            }
            set
            {
                // Each case passes the flags in the order email, netsend, pager, matching the bits
                // of the getter. 0 and any value outside 1..7 return without changing the flags.
                switch (value)
                {
                    case 7:
                        SetNotificationsValues(true, true, true);
                        break;
                    case 6:
                        SetNotificationsValues(false, true, true);
                        break;
                    case 5:
                        SetNotificationsValues(true, true, false);
                        break;
                    case 4:
                        SetNotificationsValues(false, true, false);
                        break;
                    case 3:
                        SetNotificationsValues(true, false, true);
                        break;
                    case 2:
                        SetNotificationsValues(false, false, true);
                        break;
                    case 1:
                        SetNotificationsValues(true, false, false);
                        break;
                    default:
                        return;
                }
            }
        }

        [Browsable(false)]
        public bool IncludeEventValueChanged
        {
            get
            {
                // For the enum's default action type, the value is compared with the baseline; any
                // other action type treats any included notification as a change.
                if (_actionType != default(EnumActionType))
                    return IncludeEventDescriptionValue > 0;
                return _origAlertOptions.IncludeEventDescriptionValue != IncludeEventDescriptionValue;
            }
        }

        [Browsable(false)]
        public bool DelayValueChanged
        {
            get
            {
                // Same rule as above: other action types count any positive delay as a change.
                if (_actionType != default(EnumActionType))
                    return DelayBetweenResponsesInSec > 0;
                return _origAlertOptions.DelayBetweenResponsesInSec != DelayBetweenResponsesInSec;
            }
        }

        [Browsable(false)]
        public bool NotificationMessageChanged
        {
            get
            {
                // Same rule as above: other action types count any nonempty message as a change.
                if (_actionType != default(EnumActionType))
                    return NotificationMessage.Length > 0;
                return _origAlertOptions.NotificationMessage != NotificationMessage;
            }
        }

        [Browsable(false)]
        public string NotificationMessage
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _notificationMessage; }
            [System.Diagnostics.DebuggerStepThrough]
            set { _notificationMessage = value; }
        }

        #region ICloneable Members

        public object Clone()
        {
            // This partial copy is what the full constructor stores as the baseline.
            return new AlertOptions(this);
        }

        #endregion

        /// <summary>
        /// The argument order is email, netsend, pager, which differs from the order of the include
        /// bits (email 1, pager 2, netsend 4).
        /// </summary>
        private void SetNotificationsValues(bool email, bool netsend, bool pager)
        {
            _email = email;
            _netSend = netsend;
            _pager = pager;
        }

        private EditorData CreateEditor(string defaultVal)
        {
            EditorData retVal = new EditorData();

            retVal.ValuesList = new ArrayList();
            // Offers 0, 10, 20, 30, 40 and 50 as choices for both minutes and seconds; the default
            // text is set even when it is not one of these choices.
            for (int i = 0; i < 60; i += 10)
                retVal.ValuesList.Add(i.ToString());
            retVal.ToStringValue = defaultVal;
            retVal.ObjectValue = defaultVal;

            return retVal;
        }
    }
}
