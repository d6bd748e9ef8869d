/*
 * A user control for editing an operator: the name goes in a name control, other properties in a
 * property grid, and the pager schedule in a day/time control with a two-option radio group.
 * Pass-through properties read and write those child controls directly, so the control keeps no
 * state of its own. Changing the radio group enables or disables the schedule group, and name
 * edits are forwarded to the public TextAnyDataChanged delegate. Pager days move between a bit
 * field and the day checkboxes, with Sunday=1, Monday=2, Tuesday=4 and so on up to Saturday=64.
 */
using System;
using System.Windows.Forms;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using System.Collections.Specialized;
using DevExpress.XtraEditors.Controls;

namespace Quest.Toad.SqlServer.Doe.Operators
{
    public sealed partial class OperatorPropertiesEditorControl : Base.BaseControl
    {
        /// <summary>
        /// A public delegate field rather than an event, so callers can replace it as well as add
        /// to it. It is invoked with the name control as sender.
        /// </summary>
        public EventHandler TextAnyDataChanged;

        public OperatorPropertiesEditorControl()
        {
            // Must run first: InitializeComponentOwn hooks handlers on, and indexes into, controls
            // created here.
            InitializeComponent();

            InitializeComponentOwn();
        }

        /// <summary>
        /// Hidden from the designer's property window; the value goes straight to the property
        /// grid.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public object SelectedObject
        {
            set
            {
                // Assigns only when the reference differs, so setting the same object again does
                // not reload the grid.
                if (_basePropertyGridMails.SelectedObject != value)
                {
                    _basePropertyGridMails.SelectedObject = value;
                }
            }
            get
            {
                return _basePropertyGridMails.SelectedObject;
            }
        }

        public String OperatorName
        {
            set { _objectNameEditControlName.ObjectName = value; }
            get { return _objectNameEditControlName.ObjectName; }
        }


        public Control MissingNameExceptionPlace
        {
            get { return _objectNameEditControlName.MissingNameExceptionPlace; }
        }

        public void Activate(ITrl trl, EnumActionType enumActionType)
        {
            _objectNameEditControlName.ActivateControl(String.Empty, trl, enumActionType);
        }

        private void InitializeComponentOwn()
        {
            _radioGroupPagerActivation.EditValueChanged += OnActivationAlways_EditValueChanged;
            _objectNameEditControlName.TextAnyDataChanged += OnOperatorName_Validated;

            // Replaces the resource-loaded item captions with texts from Global.GetString. Index 0
            // is the always-active option and index 1 the time-limited one, matching the two items
            // added in InitializeComponent. The '&' marks the keyboard mnemonic.
            _radioGroupPagerActivation.Properties.Items[0].Description = Global.GetString(typeof(OperatorPropertiesEditorControl), "&Always active");
            _radioGroupPagerActivation.Properties.Items[1].Description = Global.GetString(typeof(OperatorPropertiesEditorControl), "Onl&y active during following times");
        }

        public DateTime WeekdayStartTime
        {
            set
            {
                // Like the other schedule setters, this one skips the assignment when the value is
                // unchanged.
                if (_sheduleDaysTimeControlScheduler.WeekdayStartTime != value)
                {
                    _sheduleDaysTimeControlScheduler.WeekdayStartTime = value;
                }
            }
            get
            {
                return _sheduleDaysTimeControlScheduler.WeekdayStartTime;
            }
        }

        public DateTime WeekdayEndTime
        {
            set
            {
                if (_sheduleDaysTimeControlScheduler.WeekdayEndTime != value)
                {
                    _sheduleDaysTimeControlScheduler.WeekdayEndTime = value;
                }
            }

            get
            {
                return _sheduleDaysTimeControlScheduler.WeekdayEndTime;
            }
        }

        public DateTime SaturdayStartTime
        {
            set
            {
                if (_sheduleDaysTimeControlScheduler.SaturdayStartTime != value)
                {
                    _sheduleDaysTimeControlScheduler.SaturdayStartTime = value;
                }
            }

            get
            {
                return _sheduleDaysTimeControlScheduler.SaturdayStartTime;
            }
        }

        public DateTime SaturdayEndTime
        {
            set
            {
                if (_sheduleDaysTimeControlScheduler.SaturdayEndTime != value)
                {
                    _sheduleDaysTimeControlScheduler.SaturdayEndTime = value;
                }
            }

            get
            {
                return _sheduleDaysTimeControlScheduler.SaturdayEndTime;
            }
        }

        public DateTime SundayStartTime
        {
            set
            {
                if (_sheduleDaysTimeControlScheduler.SundayStartTime != value)
                {
                    _sheduleDaysTimeControlScheduler.SundayStartTime = value;
                }
            }

            get
            {
                return _sheduleDaysTimeControlScheduler.SundayStartTime;
            }
        }

        public DateTime SundayEndTime
        {
            set
            {
                if (_sheduleDaysTimeControlScheduler.SundayEndTime != value)
                {
                    _sheduleDaysTimeControlScheduler.SundayEndTime = value;
                }
            }

            get
            {
                return _sheduleDaysTimeControlScheduler.SundayEndTime;
            }
        }

        public Boolean ActiveAlways
        {
            set
            {
                // EditValue is unboxed to bool, so the radio group must already hold a bool value
                // before this setter or the getter runs.
                if ((bool)(_radioGroupPagerActivation.EditValue) != value)
                {
                    _radioGroupPagerActivation.EditValue = value;
                }
            }

            get
            {
                return (bool)(_radioGroupPagerActivation.EditValue);
            }
        }

        public void SelectAndFocusOperatorName()
        {
            _objectNameEditControlName.SelectAndFocusObjectName();
        }

        private void OnActivationAlways_EditValueChanged(Object sender, EventArgs e)
        {
            // With always-active selected, the whole day/time schedule is disabled, since its
            // times do not apply.
            _groupControlPagerSchedule.Enabled = !ActiveAlways;
        }

        private void OnOperatorName_Validated(Object sender, EventArgs e)
        {
            // Fires only when a handler is attached; the original sender and arguments are passed
            // on unchanged.
            if (TextAnyDataChanged != null)
            {
                TextAnyDataChanged(sender, e);
            }
        }

        public EnumDayOfWeek GetDay
        {
            get
            {
                // Each indexer argument is a bit mask, not a bit position. For example, with
                // Monday and Friday checked, Data = 2 + 32 = 34.
                BitVector32 bit = new BitVector32();

                bit[2] = _sheduleDaysTimeControlScheduler.DayMonday;
                bit[4] = _sheduleDaysTimeControlScheduler.DayTuesday;
                bit[8] = _sheduleDaysTimeControlScheduler.DayWednesday;
                bit[16] = _sheduleDaysTimeControlScheduler.DayThursday;
                bit[32] = _sheduleDaysTimeControlScheduler.DayFriday;
                bit[64] = _sheduleDaysTimeControlScheduler.DaySaturday;
                bit[1] = _sheduleDaysTimeControlScheduler.DaySunday;

                return (EnumDayOfWeek)Convert.ToInt32(bit.Data);
            }
        }

        public void LoadPageActivationSchedule(OperatorProperties CurrentOperator)
        {
            // PagerDays is cast to int and unpacked with the same masks GetDay uses. For example,
            // 65 = 64 + 1 checks only Saturday and Sunday.
            BitVector32 bit = new BitVector32((int)CurrentOperator.PagerDays);

            _sheduleDaysTimeControlScheduler.DayMonday   = bit[2];
            _sheduleDaysTimeControlScheduler.DayTuesday  = bit[4];
            _sheduleDaysTimeControlScheduler.DayWednesday = bit[8];
            _sheduleDaysTimeControlScheduler.DayThursday = bit[16];
            _sheduleDaysTimeControlScheduler.DayFriday   = bit[32];
            _sheduleDaysTimeControlScheduler.DaySaturday = bit[64];
            _sheduleDaysTimeControlScheduler.DaySunday   = bit[1];

            // Times are copied only for checked days. Unchecked days keep whatever times the
            // control already held.
            if (_sheduleDaysTimeControlScheduler.DaySunday)
            {
                _sheduleDaysTimeControlScheduler.SundayStartTime  = CurrentOperator.SundayPagerStartTime;
                _sheduleDaysTimeControlScheduler.SundayEndTime    = CurrentOperator.SundayPagerEndTime;
            }

            if (_sheduleDaysTimeControlScheduler.DaySaturday)
            {
                _sheduleDaysTimeControlScheduler.SaturdayStartTime = CurrentOperator.SaturdayPagerStartTime;
                _sheduleDaysTimeControlScheduler.SaturdayEndTime   = CurrentOperator.SaturdayPagerEndTime;
            }

            // One shared pair of weekday times covers Monday to Friday, so any single checked
            // weekday loads them. With PagerDays = 65, no weekday is set and the weekday times are
            // left untouched.
            if (_sheduleDaysTimeControlScheduler.DayMonday
               || _sheduleDaysTimeControlScheduler.DayThursday
               || _sheduleDaysTimeControlScheduler.DayTuesday
               || _sheduleDaysTimeControlScheduler.DayWednesday
               || _sheduleDaysTimeControlScheduler.DayFriday)
            {
                _sheduleDaysTimeControlScheduler.WeekdayStartTime = CurrentOperator.WeekdayPagerStartTime;
                _sheduleDaysTimeControlScheduler.WeekdayEndTime   = CurrentOperator.WeekdayPagerEndTime;
            }
        }
    }
}
