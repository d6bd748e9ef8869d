/*
 * Edits which days an operator can be paged on and the paging hours for three groups: weekdays,
 * Saturday and Sunday. The public properties read and write the check boxes and time pickers
 * directly, so those controls hold all the state. Every check box's CheckedChanged runs
 * UpdateTimesEnabled, which enables a group's two pickers only while one of that group's days is
 * checked. Time setters pass values through ClampToPicker, which pulls out-of-range values into
 * the picker's range and keeps the caller's date in the picker's Tag. The getters use TimeOf to
 * join that date back to the picker's time of day. InitializeComponent must run before any
 * property is used, because every control field is null until then.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Quest.Toad.Util;

namespace Quest.Toad.SqlServer.Doe.Operators
{
    /// <summary>
    /// The pager schedule of an operator: the days on which the operator can be paged, and the
    /// hours for weekdays, Saturday and Sunday. The hours of a group are editable only while one of
    /// its days is chosen.
    /// </summary>
    public sealed class ScheduleDaysTimeControl : Base.BaseControl
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.CheckEdit _checkEditMonday;
        private DevExpress.XtraEditors.CheckEdit _checkEditTuesday;
        private DevExpress.XtraEditors.CheckEdit _checkEditWednesday;
        private DevExpress.XtraEditors.CheckEdit _checkEditThursday;
        private DevExpress.XtraEditors.CheckEdit _checkEditFriday;
        private DevExpress.XtraEditors.CheckEdit _checkEditSaturday;
        private DevExpress.XtraEditors.CheckEdit _checkEditSunday;
        private DevExpress.XtraEditors.LabelControl _labelWeekday;
        private DateTimePicker _dtpWeekdayStart;
        private DateTimePicker _dtpWeekdayEnd;
        private DevExpress.XtraEditors.LabelControl _labelSaturday;
        private DateTimePicker _dtpSaturdayStart;
        private DateTimePicker _dtpSaturdayEnd;
        private DevExpress.XtraEditors.LabelControl _labelSunday;
        private DateTimePicker _dtpSundayStart;
        private DateTimePicker _dtpSundayEnd;

        public ScheduleDaysTimeControl()
        {
            // This call must come first: it creates every control and wires CheckedChanged, and
            // the caption assignments below would fail on null fields otherwise.
            InitializeComponent();

            _checkEditMonday.Text = Global.GetString(typeof(ScheduleDaysTimeControl), "Monday");
            _checkEditTuesday.Text = Global.GetString(typeof(ScheduleDaysTimeControl), "Tuesday");
            _checkEditWednesday.Text = Global.GetString(typeof(ScheduleDaysTimeControl), "Wednesday");
            _checkEditThursday.Text = Global.GetString(typeof(ScheduleDaysTimeControl), "Thursday");
            _checkEditFriday.Text = Global.GetString(typeof(ScheduleDaysTimeControl), "Friday");
            _checkEditSaturday.Text = Global.GetString(typeof(ScheduleDaysTimeControl), "Saturday");
            _checkEditSunday.Text = Global.GetString(typeof(ScheduleDaysTimeControl), "Sunday");
            _labelWeekday.Text = Global.GetString(typeof(ScheduleDaysTimeControl), "Weekdays (Monday - Friday):");
            _labelSaturday.Text = Global.GetString(typeof(ScheduleDaysTimeControl), "Saturday:");
            _labelSunday.Text = Global.GetString(typeof(ScheduleDaysTimeControl), "Sunday:");
            // No CheckedChanged has fired yet, so this call sets the starting state. With every
            // day unchecked, all six pickers start disabled.
            UpdateTimesEnabled();
        }

        /// <summary>
        /// The comparison keeps an assignment of the current value from touching the check box. A
        /// real change raises CheckedChanged, which updates the pickers.
        /// </summary>
        [DefaultValue(false)]
        public bool DayMonday
        {
            get { return _checkEditMonday.Checked; }
            set
            {
                if (_checkEditMonday.Checked != value)
                    _checkEditMonday.Checked = value;
            }
        }

        [DefaultValue(false)]
        public bool DayTuesday
        {
            get { return _checkEditTuesday.Checked; }
            set
            {
                if (_checkEditTuesday.Checked != value)
                    _checkEditTuesday.Checked = value;
            }
        }

        [DefaultValue(false)]
        public bool DayWednesday
        {
            get { return _checkEditWednesday.Checked; }
            set
            {
                if (_checkEditWednesday.Checked != value)
                    _checkEditWednesday.Checked = value;
            }
        }

        [DefaultValue(false)]
        public bool DayThursday
        {
            get { return _checkEditThursday.Checked; }
            set
            {
                if (_checkEditThursday.Checked != value)
                    _checkEditThursday.Checked = value;
            }
        }

        /// <summary>
        /// Friday is one of the five days that together enable the single weekday picker pair.
        /// </summary>
        [DefaultValue(false)]
        public bool DayFriday
        {
            get { return _checkEditFriday.Checked; }
            set
            {
                if (_checkEditFriday.Checked != value)
                    _checkEditFriday.Checked = value;
            }
        }

        /// <summary>
        /// Only Saturday's check box enables the Saturday pickers.
        /// </summary>
        [DefaultValue(false)]
        public bool DaySaturday
        {
            get { return _checkEditSaturday.Checked; }
            set
            {
                if (_checkEditSaturday.Checked != value)
                    _checkEditSaturday.Checked = value;
            }
        }

        /// <summary>
        /// Only Sunday's check box enables the Sunday pickers.
        /// </summary>
        [DefaultValue(false)]
        public bool DaySunday
        {
            get { return _checkEditSunday.Checked; }
            set
            {
                if (_checkEditSunday.Checked != value)
                    _checkEditSunday.Checked = value;
            }
        }

        /// <summary>
        /// Only the time of day is used.
        /// </summary>
        public DateTime WeekdayStartTime
        {
            // The result carries the date last given to the setter plus the picker's current time.
            // If the setter was never called, it is the picker's own Value.
            get { return TimeOf(_dtpWeekdayStart); }
            set
            {
                // The value is clamped before the comparison, so a value outside the picker's
                // range, such as the default DateTime in year 1, is never assigned as it stands.
                // For example, year 1 at 08:30 is stored as MinDate's day at 08:30.
                DateTime clamped = ClampToPicker(_dtpWeekdayStart, value);
                if (_dtpWeekdayStart.Value != clamped)
                    _dtpWeekdayStart.Value = clamped;
            }
        }

        /// <summary>
        /// Only the time of day is used.
        /// </summary>
        public DateTime WeekdayEndTime
        {
            // The end time goes through the same Tag round trip as the start time.
            get { return TimeOf(_dtpWeekdayEnd); }
            set
            {
                DateTime clamped = ClampToPicker(_dtpWeekdayEnd, value);
                if (_dtpWeekdayEnd.Value != clamped)
                    _dtpWeekdayEnd.Value = clamped;
            }
        }

        /// <summary>
        /// Only the time of day is used.
        /// </summary>
        public DateTime SaturdayStartTime
        {
            get { return TimeOf(_dtpSaturdayStart); }
            set
            {
                // Each picker keeps its own Tag, so the Saturday start and end can give back
                // different dates.
                DateTime clamped = ClampToPicker(_dtpSaturdayStart, value);
                if (_dtpSaturdayStart.Value != clamped)
                    _dtpSaturdayStart.Value = clamped;
            }
        }

        /// <summary>
        /// Only the time of day is used.
        /// </summary>
        public DateTime SaturdayEndTime
        {
            get { return TimeOf(_dtpSaturdayEnd); }
            set
            {
                // A disabled picker still takes the value. Enabling only affects whether the user
                // can edit it.
                DateTime clamped = ClampToPicker(_dtpSaturdayEnd, value);
                if (_dtpSaturdayEnd.Value != clamped)
                    _dtpSaturdayEnd.Value = clamped;
            }
        }

        /// <summary>
        /// Only the time of day is used.
        /// </summary>
        public DateTime SundayStartTime
        {
            get { return TimeOf(_dtpSundayStart); }
            set
            {
                DateTime clamped = ClampToPicker(_dtpSundayStart, value);
                if (_dtpSundayStart.Value != clamped)
                    _dtpSundayStart.Value = clamped;
            }
        }

        /// <summary>
        /// Only the time of day is used.
        /// </summary>
        public DateTime SundayEndTime
        {
            get { return TimeOf(_dtpSundayEnd); }
            set
            {
                // Reads and writes work whether or not Sunday is checked.
                DateTime clamped = ClampToPicker(_dtpSundayEnd, value);
                if (_dtpSundayEnd.Value != clamped)
                    _dtpSundayEnd.Value = clamped;
            }
        }

        /// <summary>
        /// The pickers refuse values outside their range; the default (year 1) is one of them.
        /// The date given is kept, to be given back with the picker's time.
        /// </summary>
        private static DateTime ClampToPicker(DateTimePicker picker, DateTime value)
        {
            // The Tag is set on every call, before any clamping, so it keeps the caller's date
            // even when the returned value gets another date. TimeOf later uses this date, not the
            // picker's.
            picker.Tag = value.Date;
            // The comparison uses the full date and time, and only the date part is replaced, so
            // the time of day always survives.
            if (value < picker.MinDate)
                return picker.MinDate.Date + value.TimeOfDay;
            if (value > picker.MaxDate)
                return picker.MaxDate.Date + value.TimeOfDay;
            return value;
        }

        private static DateTime TimeOf(DateTimePicker picker)
        {
            // When Tag holds a DateTime, that date plus the picker's time is returned. For
            // example, a Tag in year 1 and a picker showing MinDate's day at 17:00 give year 1 at
            // 17:00, and a time the user edits is carried the same way. Without a Tag, the
            // picker's full Value is returned, date included.
            return picker.Tag is DateTime ? (DateTime)picker.Tag + picker.Value.TimeOfDay : picker.Value;
        }

        private void UpdateTimesEnabled()
        {
            // Monday to Friday share one pair of pickers, so the pair is enabled while any of them
            // is checked. Only Wednesday checked is enough.
            bool weekday = DayMonday || DayTuesday || DayWednesday || DayThursday || DayFriday;
            // Disabling a pair leaves its times in place, and the getters still return them.
            _dtpWeekdayStart.Enabled = _dtpWeekdayEnd.Enabled = weekday;
            _dtpSaturdayStart.Enabled = _dtpSaturdayEnd.Enabled = DaySaturday;
            _dtpSundayStart.Enabled = _dtpSundayEnd.Enabled = DaySunday;
        }

        /// <summary>
        /// All seven check boxes share this handler. Every group is recomputed, so the sender is
        /// not needed.
        /// </summary>
        private void OnDayCheckedChanged(object sender, EventArgs e)
        {
            UpdateTimesEnabled();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Every check box's CheckedChanged is wired to OnDayCheckedChanged here. The pickers use
        /// Time format with up-down arrows, so the user edits only the time of day.
        /// </summary>
        private void InitializeComponent()
        {
            this._checkEditMonday = new DevExpress.XtraEditors.CheckEdit();
            this._checkEditTuesday = new DevExpress.XtraEditors.CheckEdit();
            this._checkEditWednesday = new DevExpress.XtraEditors.CheckEdit();
            this._checkEditThursday = new DevExpress.XtraEditors.CheckEdit();
            this._checkEditFriday = new DevExpress.XtraEditors.CheckEdit();
            this._checkEditSaturday = new DevExpress.XtraEditors.CheckEdit();
            this._checkEditSunday = new DevExpress.XtraEditors.CheckEdit();
            this._labelWeekday = new DevExpress.XtraEditors.LabelControl();
            this._dtpWeekdayStart = new System.Windows.Forms.DateTimePicker();
            this._dtpWeekdayEnd = new System.Windows.Forms.DateTimePicker();
            this._labelSaturday = new DevExpress.XtraEditors.LabelControl();
            this._dtpSaturdayStart = new System.Windows.Forms.DateTimePicker();
            this._dtpSaturdayEnd = new System.Windows.Forms.DateTimePicker();
            this._labelSunday = new DevExpress.XtraEditors.LabelControl();
            this._dtpSundayStart = new System.Windows.Forms.DateTimePicker();
            this._dtpSundayEnd = new System.Windows.Forms.DateTimePicker();
            this.SuspendLayout();
            // 
            // _checkEditMonday
            // 
            this._checkEditMonday.Location = new System.Drawing.Point(8, 6);
            this._checkEditMonday.Name = "_checkEditMonday";
            this._checkEditMonday.Size = new System.Drawing.Size(78, 19);
            this._checkEditMonday.TabIndex = 0;
            this._checkEditMonday.CheckedChanged += new System.EventHandler(this.OnDayCheckedChanged);
            // 
            // _checkEditTuesday
            // 
            this._checkEditTuesday.Location = new System.Drawing.Point(88, 6);
            this._checkEditTuesday.Name = "_checkEditTuesday";
            this._checkEditTuesday.Size = new System.Drawing.Size(78, 19);
            this._checkEditTuesday.TabIndex = 1;
            this._checkEditTuesday.CheckedChanged += new System.EventHandler(this.OnDayCheckedChanged);
            // 
            // _checkEditWednesday
            // 
            this._checkEditWednesday.Location = new System.Drawing.Point(168, 6);
            this._checkEditWednesday.Name = "_checkEditWednesday";
            this._checkEditWednesday.Size = new System.Drawing.Size(78, 19);
            this._checkEditWednesday.TabIndex = 2;
            this._checkEditWednesday.CheckedChanged += new System.EventHandler(this.OnDayCheckedChanged);
            // 
            // _checkEditThursday
            // 
            this._checkEditThursday.Location = new System.Drawing.Point(248, 6);
            this._checkEditThursday.Name = "_checkEditThursday";
            this._checkEditThursday.Size = new System.Drawing.Size(78, 19);
            this._checkEditThursday.TabIndex = 3;
            this._checkEditThursday.CheckedChanged += new System.EventHandler(this.OnDayCheckedChanged);
            // 
            // _checkEditFriday
            // 
            this._checkEditFriday.Location = new System.Drawing.Point(8, 28);
            this._checkEditFriday.Name = "_checkEditFriday";
            this._checkEditFriday.Size = new System.Drawing.Size(78, 19);
            this._checkEditFriday.TabIndex = 4;
            this._checkEditFriday.CheckedChanged += new System.EventHandler(this.OnDayCheckedChanged);
            // 
            // _checkEditSaturday
            // 
            this._checkEditSaturday.Location = new System.Drawing.Point(88, 28);
            this._checkEditSaturday.Name = "_checkEditSaturday";
            this._checkEditSaturday.Size = new System.Drawing.Size(78, 19);
            this._checkEditSaturday.TabIndex = 5;
            this._checkEditSaturday.CheckedChanged += new System.EventHandler(this.OnDayCheckedChanged);
            // 
            // _checkEditSunday
            // 
            this._checkEditSunday.Location = new System.Drawing.Point(168, 28);
            this._checkEditSunday.Name = "_checkEditSunday";
            this._checkEditSunday.Size = new System.Drawing.Size(78, 19);
            this._checkEditSunday.TabIndex = 6;
            this._checkEditSunday.CheckedChanged += new System.EventHandler(this.OnDayCheckedChanged);
            // 
            // _labelWeekday
            // 
            this._labelWeekday.Location = new System.Drawing.Point(8, 60);
            this._labelWeekday.Name = "_labelWeekday";
            this._labelWeekday.Size = new System.Drawing.Size(300, 13);
            // 
            // _dtpWeekdayStart
            // 
            this._dtpWeekdayStart.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this._dtpWeekdayStart.Location = new System.Drawing.Point(24, 76);
            this._dtpWeekdayStart.Name = "_dtpWeekdayStart";
            this._dtpWeekdayStart.ShowUpDown = true;
            this._dtpWeekdayStart.Size = new System.Drawing.Size(110, 20);
            this._dtpWeekdayStart.TabIndex = 7;
            // 
            // _dtpWeekdayEnd
            // 
            this._dtpWeekdayEnd.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this._dtpWeekdayEnd.Location = new System.Drawing.Point(160, 76);
            this._dtpWeekdayEnd.Name = "_dtpWeekdayEnd";
            this._dtpWeekdayEnd.ShowUpDown = true;
            this._dtpWeekdayEnd.Size = new System.Drawing.Size(110, 20);
            this._dtpWeekdayEnd.TabIndex = 8;
            // 
            // _labelSaturday
            // 
            this._labelSaturday.Location = new System.Drawing.Point(8, 100);
            this._labelSaturday.Name = "_labelSaturday";
            this._labelSaturday.Size = new System.Drawing.Size(300, 13);
            // 
            // _dtpSaturdayStart
            // 
            this._dtpSaturdayStart.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this._dtpSaturdayStart.Location = new System.Drawing.Point(24, 116);
            this._dtpSaturdayStart.Name = "_dtpSaturdayStart";
            this._dtpSaturdayStart.ShowUpDown = true;
            this._dtpSaturdayStart.Size = new System.Drawing.Size(110, 20);
            this._dtpSaturdayStart.TabIndex = 9;
            // 
            // _dtpSaturdayEnd
            // 
            this._dtpSaturdayEnd.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this._dtpSaturdayEnd.Location = new System.Drawing.Point(160, 116);
            this._dtpSaturdayEnd.Name = "_dtpSaturdayEnd";
            this._dtpSaturdayEnd.ShowUpDown = true;
            this._dtpSaturdayEnd.Size = new System.Drawing.Size(110, 20);
            this._dtpSaturdayEnd.TabIndex = 10;
            // 
            // _labelSunday
            // 
            this._labelSunday.Location = new System.Drawing.Point(8, 140);
            this._labelSunday.Name = "_labelSunday";
            this._labelSunday.Size = new System.Drawing.Size(300, 13);
            // 
            // _dtpSundayStart
            // 
            this._dtpSundayStart.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this._dtpSundayStart.Location = new System.Drawing.Point(24, 156);
            this._dtpSundayStart.Name = "_dtpSundayStart";
            this._dtpSundayStart.ShowUpDown = true;
            this._dtpSundayStart.Size = new System.Drawing.Size(110, 20);
            this._dtpSundayStart.TabIndex = 11;
            // 
            // _dtpSundayEnd
            // 
            this._dtpSundayEnd.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this._dtpSundayEnd.Location = new System.Drawing.Point(160, 156);
            this._dtpSundayEnd.Name = "_dtpSundayEnd";
            this._dtpSundayEnd.ShowUpDown = true;
            this._dtpSundayEnd.Size = new System.Drawing.Size(110, 20);
            this._dtpSundayEnd.TabIndex = 12;
            // 
            // ScheduleDaysTimeControl
            // 
            this.Controls.Add(this._checkEditMonday);
            this.Controls.Add(this._checkEditTuesday);
            this.Controls.Add(this._checkEditWednesday);
            this.Controls.Add(this._checkEditThursday);
            this.Controls.Add(this._checkEditFriday);
            this.Controls.Add(this._checkEditSaturday);
            this.Controls.Add(this._checkEditSunday);
            this.Controls.Add(this._labelWeekday);
            this.Controls.Add(this._dtpWeekdayStart);
            this.Controls.Add(this._dtpWeekdayEnd);
            this.Controls.Add(this._labelSaturday);
            this.Controls.Add(this._dtpSaturdayStart);
            this.Controls.Add(this._dtpSaturdayEnd);
            this.Controls.Add(this._labelSunday);
            this.Controls.Add(this._dtpSundayStart);
            this.Controls.Add(this._dtpSundayEnd);
            this.Name = "ScheduleDaysTimeControl";
            this.Size = new System.Drawing.Size(325, 187);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
