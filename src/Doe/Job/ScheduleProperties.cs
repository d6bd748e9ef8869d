/*
 * Holds the values of one SQL Server Agent schedule for a property grid, keeps the grid rows and a
 * readable description in step with them, and turns the values into msdb procedure calls. Every
 * grid setter stores its value and calls OnPropertiesUpdated, whose override rebuilds Description
 * and works out which rows show. GetScheduleValues packs the schedule into ten ints in the order
 * of s_valueParameterNames, and SetInitialState stores that array, the name and Enabled as the
 * server's state. GenerateScript compares a fresh array against that snapshot, so SetInitialState
 * must run after the values are loaded and before an altered schedule is scripted;
 * GenerateDeleteScript removes a schedule that already exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using Quest.Toad.Db;
using Quest.Toad.GlobalizedProperties;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Base;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.SqlServer.Doe.Utils;

namespace Quest.Toad.SqlServer.Doe.Job
{
    /// <summary>
    /// The properties of an agent schedule, as the schedule editor's grid shows them, and the
    /// msdb calls that create, change or remove the schedule.
    /// <p>A schedule is one time (a date and time), recurring (daily, weekly on chosen days, or
    /// monthly on a day of the month or a relative day such as the first Monday, once a day or
    /// every so many hours, minutes or seconds between two times), or started when the agent
    /// starts or when the CPUs become idle. The values map onto the freq_* and active_* columns
    /// of msdb.dbo.sysschedules.</p>
    /// <p>SetInitialState marks the values loaded from the server; an altered schedule is
    /// scripted only when its values differ from them.</p>
    /// </summary>
    internal sealed class ScheduleProperties : BaseGlobalizedObject
    {
        #region Constants

        /// <summary>
        /// These are the freq_type codes written to msdb. GetScheduleValues picks one per kind of
        /// schedule, and a monthly frequency becomes FreqTypeMonthly or FreqTypeMonthlyRelative
        /// depending on FixedDayOfMonth.
        /// </summary>
        private const int FreqTypeOneTime = 1;
        private const int FreqTypeDaily = 4;
        private const int FreqTypeWeekly = 8;
        private const int FreqTypeMonthly = 16;
        private const int FreqTypeMonthlyRelative = 32;
        private const int FreqTypeWithAgent = 64;
        private const int FreqTypeWhenCPUIdle = 128;

        /// <summary>
        /// freq_subday_type of a schedule that runs once a day, at its start time.
        /// </summary>
        private const int SubdayTypeAtTime = 1;

        /// <summary>
        /// active_end_date of a schedule without an end date.
        /// </summary>
        private const int NoEndDate = 99991231;

        #endregion

        #region Constructors

        /// <summary>
        /// A new schedule: recurring every week on Sunday, once a day at midnight, from today on.
        /// </summary>
        public ScheduleProperties(IConnection connection)
        {
            // The connection may be null; IsServer2005OrLater then counts the server as 2005 or
            // later, so scripts use the schedule-id procedures.
            _connection = connection;
            DefaultVisible = true;
            DefaultEditable = true;

            // Reading today once keeps every default date and time on the same day, even if the
            // constructor runs across midnight.
            DateTime today = DateTime.Today;
            _name = string.Empty;
            _enabled = true;
            _actionType = EnumActionType.Create;
            _type = EnumScheduleType.Recurring;
            // The monthly and daily fields also get non-zero values, so switching the frequency in
            // the grid shows usable numbers straight away.
            _frequencyType = EnumScheduleFrequencyType.Weekly;
            _fixedDayOfMonth = true;
            _recursEveryDay = 1;
            _recursEveryWeek = 1;
            _recursEveryMonth = 1;
            _recursEveryMonthDay = 1;
            _everyWeekOnSunday = true;
            _everyMonthDayOfWeek = EnumScheduleDayOfWeek.Sunday;
            _everyMonthWeekNumber = EnumWeekNumber.First;
            _occursOnce = EnumDailyFrequencyType.Once;
            // The many-times interval defaults to every 1 hour and is owned by this schedule; the
            // field is readonly, so the grid always edits this same object.
            _occursManyTimes = new DailyOccurenceFrequency(this, 1, EnumDailyOccurenceTimeInterval.Hour);
            _dailyStartTime = today;
            // The default end time is today plus DateTimeFormat.Time24Hours. It is scripted only
            // when the schedule occurs many times a day.
            _dailyEndTime = today.Add(DateTimeFormat.Time24Hours);
            _startDate = today;
            // The end date starts equal to the start date but is not used, since UseEndDate stays
            // false, so a new schedule scripts NoEndDate.
            _endDate = today;
            // Now is used instead of Today, so a one-time schedule starts with the current time of
            // day as well as the date.
            _oneTimeStartDataTime = DateTime.Now;

            // The description field is null until the first rebuild, so it is built here before
            // anything can read Description.
            UpdateDescription();
        }

        #endregion

        #region Identity

        /// <summary>
        /// Only GenerateScript reads this flag: together with forJob and the Alter action, it adds
        /// the sp_attach_schedule call.
        /// </summary>
        [Browsable(false)]
        /// <summary>
        /// True for a schedule already on the server that is being attached to the job (picked
        /// from the shared schedules); the job's script then attaches it by its id.
        /// </summary>
        public bool IsAttached
        {
            get { return _isAttached; }
            set { _isAttached = value; }
        }

        /// <summary>
        /// The connection given to the constructor; its server version picks the procedures that
        /// the scripts call.
        /// </summary>
        public IConnection Connection
        {
            get { return _connection; }
        }

        /// <summary>
        /// Create scripts the schedule as new. Alter, together with a snapshot from
        /// SetInitialState, scripts only the differences, and it is the only action for which
        /// GenerateDeleteScript emits anything.
        /// </summary>
        [Browsable(false)]
        public EnumActionType ActionType
        {
            get { return _actionType; }
            set { _actionType = value; }
        }

        /// <summary>
        /// The schedule_id on the server; 0 for a schedule not created yet.
        /// </summary>
        [Browsable(false)]
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        [Browsable(false)]
        public string Name
        {
            get { return _name; }
            // A null name is stored as empty, so ToString, IsNameChanged and the script quoting
            // never see null for the current name.
            set { _name = value ?? string.Empty; }
        }

        [Browsable(false)]
        public string Description
        {
            // The value set here lasts only until the next property change or SetInitialState,
            // because each of them rebuilds the text through UpdateDescription.
            get { return _description; }
            set { _description = value; }
        }

        #endregion

        #region Properties visible in grid for editing

        [GlobalizedCategory("General"), GlobalizedName("Enabled"), PropertyOrder(10)]
        public bool Enabled
        {
            get { return _enabled; }
            // Enabled is compared with the snapshot separately from the ten-value array, and it is
            // written as @enabled in every add or update.
            set
            {
                _enabled = value;
                OnPropertiesUpdated();
            }
        }

        [Browsable(false)]
        public EnumScheduleType Type
        {
            get { return _type; }
            // This setter rebuilds only the description; the grid rows follow the new kind the
            // next time OnPropertiesUpdated runs, because CalculateVisible reads _type.
            set
            {
                _type = value;
                UpdateDescription();
            }
        }

        [GlobalizedCategory("One time occurrence"), GlobalizedName("Date and time"), PropertyOrder(20)]
        public DateTime OneTimeStartDataTime
        {
            get { return _oneTimeStartDataTime; }
            // For a one-time schedule, both the start date and the start time come from this
            // value; GetScheduleValues uses it in place of StartDate and DailyStartTime.
            set
            {
                _oneTimeStartDataTime = value;
                OnPropertiesUpdated();
            }
        }

        [GlobalizedCategory("Frequency"), GlobalizedName("Occurs"), PropertyOrder(30)]
        public EnumScheduleFrequencyType FrequencyType
        {
            get { return _frequencyType; }
            // Both switches on this value fall through to default for anything other than Daily
            // and Weekly, so such a value is described and scripted as monthly.
            set
            {
                _frequencyType = value;
                OnPropertiesUpdated();
            }
        }

        [GlobalizedCategory("Frequency"), GlobalizedName("Recurs every (days)"), PropertyOrder(40)]
        public int RecursEveryDay
        {
            get { return _recursEveryDay; }
            // Limited to 1 to 365 through DoeUtils, and used as @freq_interval of a daily
            // schedule.
            set
            {
                _recursEveryDay = DoeUtils.ValidateIntegerSimplify(value, 1, 365);
                OnPropertiesUpdated();
            }
        }

        [GlobalizedCategory("Frequency"), GlobalizedName("Recurs every (weeks)"), PropertyOrder(50)]
        public int RecursEveryWeek
        {
            get { return _recursEveryWeek; }
            // Limited to 1 to 99 and used as @freq_recurrence_factor, because the @freq_interval
            // of a weekly schedule holds the day mask instead.
            set
            {
                _recursEveryWeek = DoeUtils.ValidateIntegerSimplify(value, 1, 99);
                OnPropertiesUpdated();
            }
        }

        [GlobalizedCategory("Frequency"), GlobalizedName("Sunday"), PropertyOrder(51)]
        public bool EveryWeekOnSunday
        {
            // Each weekday flag adds one bit to the weekly mask and one name to the description.
            // The seven flags are independent; with none set, the mask is 0 and the day list in
            // the description is empty.
            get { return _everyWeekOnSunday; }
            set
            {
                _everyWeekOnSunday = value;
                OnPropertiesUpdated();
            }
        }

        [GlobalizedCategory("Frequency"), GlobalizedName("Monday"), PropertyOrder(52)]
        public bool EveryWeekOnMonday
        {
            get { return _everyWeekOnMonday; }
            set
            {
                _everyWeekOnMonday = value;
                OnPropertiesUpdated();
            }
        }

        [GlobalizedCategory("Frequency"), GlobalizedName("Tuesday"), PropertyOrder(53)]
        public bool EveryWeekOnTuesday
        {
            get { return _everyWeekOnTuesday; }
            set
            {
                _everyWeekOnTuesday = value;
                OnPropertiesUpdated();
            }
        }

        [GlobalizedCategory("Frequency"), GlobalizedName("Wednesday"), PropertyOrder(54)]
        public bool EveryWeekOnWednesday
        {
            get { return _everyWeekOnWednesday; }
            set
            {
                _everyWeekOnWednesday = value;
                OnPropertiesUpdated();
            }
        }

        [GlobalizedCategory("Frequency"), GlobalizedName("Thursday"), PropertyOrder(55)]
        public bool EveryWeekOnThursday
        {
            get { return _everyWeekOnThursday; }
            set
            {
                _everyWeekOnThursday = value;
                OnPropertiesUpdated();
            }
        }

        [GlobalizedCategory("Frequency"), GlobalizedName("Friday"), PropertyOrder(56)]
        public bool EveryWeekOnFriday
        {
            get { return _everyWeekOnFriday; }
            set
            {
                _everyWeekOnFriday = value;
                OnPropertiesUpdated();
            }
        }

        [GlobalizedCategory("Frequency"), GlobalizedName("Saturday"), PropertyOrder(57)]
        public bool EveryWeekOnSaturday
        {
            get { return _everyWeekOnSaturday; }
            set
            {
                _everyWeekOnSaturday = value;
                OnPropertiesUpdated();
            }
        }

        [GlobalizedCategory("Frequency"), GlobalizedName("Recurs every (months)"), PropertyOrder(60)]
        public int RecursEveryMonth
        {
            // Limited to 1 to 99 and used as @freq_recurrence_factor for both kinds of monthly
            // schedule.
            get { return _recursEveryMonth; }
            set
            {
                _recursEveryMonth = DoeUtils.ValidateIntegerSimplify(value, 1, 99);
                OnPropertiesUpdated();
            }
        }

        /// <summary>
        /// True for a monthly schedule on a day of the month (day 15), false for one on a
        /// relative day (the first Monday).
        /// </summary>
        [GlobalizedCategory("Frequency"), GlobalizedName("On a day of the month"), PropertyOrder(61)]
        public bool FixedDayOfMonth
        {
            // Switches freq_type between FreqTypeMonthly and FreqTypeMonthlyRelative, and switches
            // which monthly rows the grid shows.
            get { return _fixedDayOfMonth; }
            set
            {
                _fixedDayOfMonth = value;
                OnPropertiesUpdated();
            }
        }

        [GlobalizedCategory("Frequency"), GlobalizedName("Day of the month"), PropertyOrder(62)]
        public int RecursEveryMonthDay
        {
            // Limited to 1 to 31 and scripted as @freq_interval only while FixedDayOfMonth is
            // true.
            get { return _recursEveryMonthDay; }
            set
            {
                _recursEveryMonthDay = DoeUtils.ValidateIntegerSimplify(value, 1, 31);
                OnPropertiesUpdated();
            }
        }

        [GlobalizedCategory("Frequency"), GlobalizedName("Week of the month"), PropertyOrder(63)]
        public EnumWeekNumber EveryMonthWeekNumber
        {
            // Cast to int as it stands and scripted as @freq_relative_interval, so the enum's
            // declared numbers are what the server receives.
            get { return _everyMonthWeekNumber; }
            set
            {
                _everyMonthWeekNumber = value;
                OnPropertiesUpdated();
            }
        }

        [GlobalizedCategory("Frequency"), GlobalizedName("Day of the week"), PropertyOrder(64)]
        public EnumScheduleDayOfWeek EveryMonthDayOfWeek
        {
            // Its integer value becomes the @freq_interval of a relative monthly schedule.
            get { return _everyMonthDayOfWeek; }
            set
            {
                _everyMonthDayOfWeek = value;
                OnPropertiesUpdated();
            }
        }

        [GlobalizedCategory("Daily frequency"), GlobalizedName("Occurs"), PropertyOrder(70)]
        public EnumDailyFrequencyType OccursOnce
        {
            // Once scripts one run a day at DailyStartTime. ManyTimes takes the subday type and
            // interval from OccursManyTimes and the end time from DailyEndTime.
            get { return _occursOnce; }
            set
            {
                _occursOnce = value;
                OnPropertiesUpdated();
            }
        }

        [GlobalizedCategory("Daily frequency"), GlobalizedName("Occurs every"), PropertyOrder(80)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public DailyOccurenceFrequency OccursManyTimes
        {
            // There is no setter: the grid expands the object itself, whose Type and Value feed
            // @freq_subday_type and @freq_subday_interval.
            get { return _occursManyTimes; }
        }

        /// <summary>
        /// The time of day the schedule runs at, or starts running at when it occurs many times;
        /// only its time part counts.
        /// </summary>
        [GlobalizedCategory("Daily frequency"), GlobalizedName("Starting at"), PropertyOrder(90)]
        public DateTime DailyStartTime
        {
            get { return _dailyStartTime; }
            set
            {
                // The date part is stored as given; scripting reads it through DateTimeToIntTime
                // and the description through the "T" format.
                _dailyStartTime = value;
                OnPropertiesUpdated();
            }
        }

        /// <summary>
        /// The time of day a schedule that occurs many times stops running at.
        /// </summary>
        [GlobalizedCategory("Daily frequency"), GlobalizedName("Ending at"), PropertyOrder(100)]
        public DateTime DailyEndTime
        {
            get { return _dailyEndTime; }
            set
            {
                // Scripted as @active_end_time only when OccursOnce is ManyTimes; otherwise the
                // default end time is sent.
                _dailyEndTime = value;
                OnPropertiesUpdated();
            }
        }

        [GlobalizedCategory("Duration"), GlobalizedName("Start date"), PropertyOrder(110)]
        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                // Taking .Date drops any time of day, so the description shows a date alone and
                // two picks of the same day script the same value.
                _startDate = value.Date;
                OnPropertiesUpdated();
            }
        }

        [GlobalizedCategory("Duration"), GlobalizedName("End date is set"), PropertyOrder(120)]
        public bool UseEndDate
        {
            get { return _useEndDate; }
            set
            {
                // When false, @active_end_date is NoEndDate whatever EndDate holds, and the
                // EndDate row is hidden.
                _useEndDate = value;
                OnPropertiesUpdated();
            }
        }

        [GlobalizedCategory("Duration"), GlobalizedName("End date"), PropertyOrder(130)]
        public DateTime EndDate
        {
            get { return _endDate; }
            set
            {
                // Stored without its time part, like StartDate, and scripted only while UseEndDate
                // is true.
                _endDate = value.Date;
                OnPropertiesUpdated();
            }
        }

        #endregion

        #region State

        /// <summary>
        /// Marks the current values as the ones on the server.
        /// </summary>
        public void SetInitialState()
        {
            // The name, Enabled and the ten-value array make up the whole snapshot; a value left
            // out of GetScheduleValues would never count as changed.
            _initialName = _name;
            _initialEnabled = _enabled;
            _initialValues = GetScheduleValues();
            UpdateDescription();
        }

        /// <summary>
        /// Whether the name differs from the one on the server (always, for a new schedule).
        /// </summary>
        public bool IsNameChanged()
        {
            // _initialName is null until SetInitialState runs, so a schedule never marked as
            // loaded always reports a changed name; after that, the check is an ordinal string
            // comparison.
            return _initialName == null || _initialName != _name;
        }

        /// <summary>
        /// Makes Enabled editable whatever the kind of schedule.
        /// </summary>
        public void ForceEnabled()
        {
            // The flag also keeps Enabled editable in every later CalculateEditable call, not just
            // now.
            _enabledForced = true;
            SetEditable("Enabled", true);
            SetVisible("Enabled", true);
        }

        public override void OnPropertiesUpdated(object sender, EventArgs args)
        {
            // The description, visibility and editability are refreshed before the base call, so
            // that whatever follows in the base already sees them up to date.
            UpdateDescription();
            CalculateVisible();
            CalculateEditable();
            base.OnPropertiesUpdated(sender, args);
        }

        protected override void CalculateVisible()
        {
            // The rows depend only on the kind, frequency, daily mode, fixed-day flag and end-date
            // flag. For example, a recurring monthly schedule on the first Monday shows
            // RecursEveryMonth, FixedDayOfMonth, EveryMonthWeekNumber and EveryMonthDayOfWeek, and
            // hides RecursEveryMonthDay.
            bool recurring = _type == EnumScheduleType.Recurring;
            bool daily = recurring && _frequencyType == EnumScheduleFrequencyType.Daily;
            bool weekly = recurring && _frequencyType == EnumScheduleFrequencyType.Weekly;
            bool monthly = recurring && _frequencyType == EnumScheduleFrequencyType.Monthly;
            // manyTimes requires recurring, so a one-time schedule whose OccursOnce is still
            // ManyTimes hides the interval and end-time rows.
            bool manyTimes = recurring && _occursOnce == EnumDailyFrequencyType.ManyTimes;

            // Enabled shows for every kind of schedule; for WithAgent and WhenCPUIdle it is the
            // only row left visible.
            SetVisible("Enabled", true);
            SetVisible("OneTimeStartDataTime", _type == EnumScheduleType.OneTime);
            SetVisible("FrequencyType", recurring);
            SetVisible("RecursEveryDay", daily);
            SetVisible("RecursEveryWeek", weekly);
            SetVisible("EveryWeekOnSunday", weekly);
            SetVisible("EveryWeekOnMonday", weekly);
            SetVisible("EveryWeekOnTuesday", weekly);
            SetVisible("EveryWeekOnWednesday", weekly);
            SetVisible("EveryWeekOnThursday", weekly);
            SetVisible("EveryWeekOnFriday", weekly);
            SetVisible("EveryWeekOnSaturday", weekly);
            SetVisible("RecursEveryMonth", monthly);
            SetVisible("FixedDayOfMonth", monthly);
            SetVisible("RecursEveryMonthDay", monthly && _fixedDayOfMonth);
            SetVisible("EveryMonthWeekNumber", monthly && !_fixedDayOfMonth);
            SetVisible("EveryMonthDayOfWeek", monthly && !_fixedDayOfMonth);
            SetVisible("OccursOnce", recurring);
            SetVisible("OccursManyTimes", manyTimes);
            SetVisible("DailyStartTime", recurring);
            SetVisible("DailyEndTime", manyTimes);
            SetVisible("StartDate", recurring);
            SetVisible("UseEndDate", recurring);
            SetVisible("EndDate", recurring && _useEndDate);
        }

        protected override void CalculateEditable()
        {
            // Nothing here turns a row off. Enabled is made editable only after ForceEnabled, and
            // the nested interval object is made editable on every call.
            if (_enabledForced)
            {
                SetEditable("Enabled", true);
            }
            if (_occursManyTimes != null)
            {
                _occursManyTimes.DefaultEditable = true;
            }
        }

        #endregion

        #region Description

        /// <summary>
        /// Rebuilds Description from the values, e.g. "Occurs every week on Monday, Friday at
        /// 08:00:00. Schedule will be used starting on 01.03.2024."
        /// </summary>
        public void UpdateDescription()
        {
            // Dates use the culture's short date "d" and times its long time "T", so the text
            // changes with the user's regional settings.
            CultureInfo culture = CultureInfo.CurrentCulture;
            StringBuilder sb = new StringBuilder();
            // One-time, agent-start and CPU-idle schedules get one sentence each. Every other kind
            // is treated as recurring and gets a frequency part, a daily part and a duration part.
            switch (_type)
            {
                case EnumScheduleType.OneTime:
                    sb.AppendFormat(Global.GetString(typeof(ScheduleProperties), "Occurs on {0} at {1}."),
                        _oneTimeStartDataTime.ToString("d", culture), _oneTimeStartDataTime.ToString("T", culture));
                    break;

                case EnumScheduleType.WithAgent:
                    sb.Append(Global.GetString(typeof(ScheduleProperties), "Start automatically when SQL Server Agent starts."));
                    break;

                case EnumScheduleType.WhenCPUIdle:
                    sb.Append(Global.GetString(typeof(ScheduleProperties), "Start whenever the CPUs become idle."));
                    break;

                default:
                    switch (_frequencyType)
                    {
                        case EnumScheduleFrequencyType.Daily:
                            sb.AppendFormat(Global.GetString(typeof(ScheduleProperties), "Occurs every {0} day(s)"), _recursEveryDay);
                            break;

                        case EnumScheduleFrequencyType.Weekly:
                            sb.AppendFormat(Global.GetString(typeof(ScheduleProperties), "Occurs every {0} week(s) on {1}"), _recursEveryWeek, GetWeekDaysText());
                            break;

                        // Monthly, and any other frequency, lands here; FixedDayOfMonth chooses
                        // between the day-of-month text and the relative text such as the first
                        // Monday.
                        default:
                            if (_fixedDayOfMonth)
                            {
                                sb.AppendFormat(Global.GetString(typeof(ScheduleProperties), "Occurs every {0} month(s) on day {1}"), _recursEveryMonth, _recursEveryMonthDay);
                            }
                            else
                            {
                                sb.AppendFormat(Global.GetString(typeof(ScheduleProperties), "Occurs every {0} month(s) on the {1} {2}"), _recursEveryMonth,
                                    DoeUtils.GetGlobalizedName(_everyMonthWeekNumber), DoeUtils.GetGlobalizedName(_everyMonthDayOfWeek));
                            }
                            break;
                    }

                    // The interval object fills {0} itself, so its wording comes from its own
                    // formatting. The same null check as in GetScheduleValues keeps the text and
                    // the script in agreement on Once versus ManyTimes.
                    if (_occursOnce == EnumDailyFrequencyType.ManyTimes && _occursManyTimes != null)
                    {
                        sb.AppendFormat(Global.GetString(typeof(ScheduleProperties), " every {0} between {1} and {2}."),
                            _occursManyTimes, _dailyStartTime.ToString("T", culture), _dailyEndTime.ToString("T", culture));
                    }
                    else
                    {
                        sb.AppendFormat(Global.GetString(typeof(ScheduleProperties), " at {0}."), _dailyStartTime.ToString("T", culture));
                    }

                    // The space separates the daily sentence, which ends with a period, from the
                    // duration sentence.
                    sb.Append(' ');
                    if (_useEndDate)
                    {
                        sb.AppendFormat(Global.GetString(typeof(ScheduleProperties), "Schedule will be used between {0} and {1}."),
                            _startDate.ToString("d", culture), _endDate.ToString("d", culture));
                    }
                    else
                    {
                        sb.AppendFormat(Global.GetString(typeof(ScheduleProperties), "Schedule will be used starting on {0}."),
                            _startDate.ToString("d", culture));
                    }
                    break;
            }
            _description = sb.ToString();
        }

        /// <summary>
        /// Names are joined with ", " from Sunday to Saturday; for example, Monday and Friday give
        /// "Monday, Friday" in the current language, and no chosen day gives an empty string.
        /// </summary>
        private string GetWeekDaysText()
        {
            List<string> days = new List<string>(7);
            if (_everyWeekOnSunday) days.Add(DoeUtils.GetGlobalizedName(EnumScheduleDayOfWeek.Sunday));
            if (_everyWeekOnMonday) days.Add(DoeUtils.GetGlobalizedName(EnumScheduleDayOfWeek.Monday));
            if (_everyWeekOnTuesday) days.Add(DoeUtils.GetGlobalizedName(EnumScheduleDayOfWeek.Tuesday));
            if (_everyWeekOnWednesday) days.Add(DoeUtils.GetGlobalizedName(EnumScheduleDayOfWeek.WednesDay));
            if (_everyWeekOnThursday) days.Add(DoeUtils.GetGlobalizedName(EnumScheduleDayOfWeek.Thursday));
            if (_everyWeekOnFriday) days.Add(DoeUtils.GetGlobalizedName(EnumScheduleDayOfWeek.Friday));
            if (_everyWeekOnSaturday) days.Add(DoeUtils.GetGlobalizedName(EnumScheduleDayOfWeek.Saturday));
            return string.Join(", ", days.ToArray());
        }

        #endregion

        #region Scripting

        /// <summary>
        /// The values of the msdb procedures' @freq_* and @active_* parameters, in their order.
        /// </summary>
        private int[] GetScheduleValues()
        {
            // The defaults cover kinds that need no frequency detail: interval, subday interval,
            // relative interval and recurrence factor stay 0, and the subday type is once a day.
            // WithAgent and WhenCPUIdle change only freqType, so they still carry StartDate, the
            // end date and DailyStartTime.
            int freqType;
            int freqInterval = 0;
            int freqSubdayType = SubdayTypeAtTime;
            int freqSubdayInterval = 0;
            int freqRelativeInterval = 0;
            int freqRecurrenceFactor = 0;
            // DateTimeFormat turns dates and times into the integer forms that the msdb parameters
            // take.
            int activeStartDate = DateTimeFormat.DateTimeToIntDate(_startDate);
            int activeEndDate = _useEndDate ? DateTimeFormat.DateTimeToIntDate(_endDate) : NoEndDate;
            int activeStartTime = DateTimeFormat.DateTimeToIntTime(_dailyStartTime);
            // The default end time is today plus DateTimeFormat.Time24Hours, the same value the
            // constructor gives DailyEndTime; only a many-times schedule replaces it.
            int activeEndTime = DateTimeFormat.DateTimeToIntTime(DateTime.Today.Add(DateTimeFormat.Time24Hours));

            switch (_type)
            {
                case EnumScheduleType.OneTime:
                    freqType = FreqTypeOneTime;
                    // A one-time schedule replaces only the start date and time, while its end
                    // date still follows UseEndDate and EndDate.
                    activeStartDate = DateTimeFormat.DateTimeToIntDate(_oneTimeStartDataTime);
                    activeStartTime = DateTimeFormat.DateTimeToIntTime(_oneTimeStartDataTime);
                    break;

                case EnumScheduleType.WithAgent:
                    freqType = FreqTypeWithAgent;
                    break;

                case EnumScheduleType.WhenCPUIdle:
                    freqType = FreqTypeWhenCPUIdle;
                    break;

                default:
                    switch (_frequencyType)
                    {
                        case EnumScheduleFrequencyType.Daily:
                            freqType = FreqTypeDaily;
                            freqInterval = _recursEveryDay;
                            break;

                        case EnumScheduleFrequencyType.Weekly:
                            freqType = FreqTypeWeekly;
                            // Day bit mask: 1 Sunday, 2 Monday, up to 64 Saturday.
                            freqInterval = (_everyWeekOnSunday ? 1 : 0) | (_everyWeekOnMonday ? 2 : 0) |
                                (_everyWeekOnTuesday ? 4 : 0) | (_everyWeekOnWednesday ? 8 : 0) |
                                (_everyWeekOnThursday ? 16 : 0) | (_everyWeekOnFriday ? 32 : 0) |
                                (_everyWeekOnSaturday ? 64 : 0);
                            // With Monday and Friday chosen, the mask above is 2 | 32 = 34; the
                            // number of weeks goes into the recurrence factor, not the interval.
                            freqRecurrenceFactor = _recursEveryWeek;
                            break;

                        default:
                            if (_fixedDayOfMonth)
                            {
                                freqType = FreqTypeMonthly;
                                freqInterval = _recursEveryMonthDay;
                            }
                            else
                            {
                                freqType = FreqTypeMonthlyRelative;
                                // Both enums are cast as they stand, so their declared numbers
                                // become @freq_interval and @freq_relative_interval.
                                freqInterval = (int)_everyMonthDayOfWeek;
                                freqRelativeInterval = (int)_everyMonthWeekNumber;
                            }
                            freqRecurrenceFactor = _recursEveryMonth;
                            break;
                    }

                    // Only recurring schedules reach this point. For example, every 15 minutes
                    // from 08:00 to 18:00 sends the minute subday type and 15, replaces the end
                    // time with DailyEndTime, and keeps the 08:00 start time already set above.
                    if (_occursOnce == EnumDailyFrequencyType.ManyTimes && _occursManyTimes != null)
                    {
                        freqSubdayType = (int)_occursManyTimes.Type;
                        freqSubdayInterval = _occursManyTimes.Value;
                        activeEndTime = DateTimeFormat.DateTimeToIntTime(_dailyEndTime);
                    }
                    break;
            }

            // This order must match s_valueParameterNames and the stored snapshot; changing one
            // without the others would pair parameters with the wrong values in the script.
            return new int[] { freqType, freqInterval, freqSubdayType, freqSubdayInterval, freqRelativeInterval,
                freqRecurrenceFactor, activeStartDate, activeEndDate, activeStartTime, activeEndTime };
        }

        /// <summary>
        /// Runs in parallel with the array from GetScheduleValues: index i names the parameter that
        /// receives values[i].
        /// </summary>
        private static readonly string[] s_valueParameterNames = new string[] { "@freq_type", "@freq_interval",
            "@freq_subday_type", "@freq_subday_interval", "@freq_relative_interval", "@freq_recurrence_factor",
            "@active_start_date", "@active_end_date", "@active_start_time", "@active_end_time" };

        private bool IsAltered
        {
            // Alter without a snapshot counts as not altered, so GenerateScript writes a full add
            // call for it.
            get { return _actionType == EnumActionType.Alter && _initialValues != null; }
        }

        private bool IsServer2005OrLater
        {
            // A null connection counts as 2005 or later; SQL Server 2005 has major version 9.
            get { return _connection == null || _connection.Version.Major >= 9; }
        }

        /// <summary>
        /// The script of the schedule: its creation, or for an altered schedule the change of what
        /// differs from the server (nothing when nothing does). With forJob the schedule belongs
        /// to the job whose id the job script holds in its job id variable; otherwise it is a
        /// shared schedule (SQL Server 2005 and later). The script is appended to sbScript when
        /// one is given, and returned.
        /// </summary>
        public string GenerateScript(bool forJob, StringBuilder sbScript = null)
        {
            // start marks where this schedule's text begins, so the return value holds only what
            // this call added, even when sbScript already holds the rest of a job script.
            StringBuilder sb = sbScript ?? new StringBuilder(ScriptUtils.DefaultObjectScriptLength);
            int start = sb.Length;
            int[] values = GetScheduleValues();
            // altered is read once, so the same answer governs the early return, the choice of
            // procedure and which values are written.
            bool altered = IsAltered;

            if (forJob && _isAttached && _actionType == EnumActionType.Alter)
            {
                // A shared schedule picked from the server is attached to the job by its id
                // before any change to it is scripted.
                sb.AppendFormat("EXECUTE msdb.dbo.sp_attach_schedule @job_id = {0}, @schedule_id = {1}",
                    JobProperties.JobIDVariableName, DoeUtils.IntToScriptString(_id));
                ScriptUtils.AppendSemicolumn(sb, ScriptOptions);
                sb.AppendLine();
            }

            // When nothing changed, only the attach call, if one was added above, is returned,
            // without GO. A loaded schedule opened and left unchanged therefore gives an empty
            // string unless it is attached.
            if (altered && !IsNameChanged() && _initialEnabled == _enabled && SameValues(values, _initialValues))
            {
                return sb.ToString(start, sb.Length - start);
            }

            // Creation writes every value below; forJob decides between a schedule added to the
            // job through the job id variable and a shared schedule with no job.
            if (!altered)
            {
                if (forJob)
                {
                    sb.AppendFormat("EXECUTE msdb.dbo.sp_add_jobschedule @job_id = {0}, @name = {1}",
                        JobProperties.JobIDVariableName, DoeUtils.EncloseInScriptString(_name));
                }
                else
                {
                    sb.AppendFormat("EXECUTE msdb.dbo.sp_add_schedule @schedule_name = {0}", DoeUtils.EncloseInScriptString(_name));
                }
            }
            else if (IsServer2005OrLater)
            {
                // On 2005 and later the schedule is addressed by its id, so a rename goes into
                // @new_name.
                sb.AppendFormat("EXECUTE msdb.dbo.sp_update_schedule @schedule_id = {0}", DoeUtils.IntToScriptString(_id));
                if (IsNameChanged())
                {
                    sb.AppendFormat(",{0}   @new_name = {1}", Environment.NewLine, DoeUtils.EncloseInScriptString(_name));
                }
            }
            else
            {
                // Before 2005 a job schedule is found by the job and by its name on the server, so
                // the loaded name goes here and the current one goes into @new_name.
                sb.AppendFormat("EXECUTE msdb.dbo.sp_update_jobschedule @job_id = {0}, @name = {1}",
                    JobProperties.JobIDVariableName, DoeUtils.EncloseInScriptString(_initialName));
                if (IsNameChanged())
                {
                    sb.AppendFormat(",{0}   @new_name = {1}", Environment.NewLine, DoeUtils.EncloseInScriptString(_name));
                }
            }

            // @enabled is written on every add or update, even when unchanged, because it is not
            // part of the compared array.
            sb.AppendFormat(",{0}   @enabled = {1}", Environment.NewLine, _enabled ? "1" : "0");
            for (int i = 0; i < values.Length; i++)
            {
                // An update writes only the values that differ from the snapshot. For example, a
                // weekly Sunday schedule (mask 1) given Monday as well writes only @freq_interval
                // = 3, leaving the server's other values untouched.
                if (!altered || values[i] != _initialValues[i])
                {
                    sb.AppendFormat(",{0}   {1} = {2}", Environment.NewLine, s_valueParameterNames[i], DoeUtils.IntToScriptString(values[i]));
                }
            }
            ScriptUtils.AppendSemicolumn(sb, ScriptOptions);
            sb.AppendLine();

            // A new shared schedule on its own is attached to no job here; the job editor attaches
            // it through the job's script.
            ScriptUtils.AppendGo(sb, ScriptOptions);

            return sb.ToString(start, sb.Length - start);
        }

        /// <summary>
        /// The script that removes the schedule from the job being scripted: detached and, when no
        /// other job uses it, deleted (on SQL Server 2000, the job schedule is deleted). A schedule
        /// not yet on the server has nothing to remove.
        /// </summary>
        public string GenerateDeleteScript()
        {
            // Only a schedule loaded from the server (Alter) has anything to remove; a Create
            // schedule returns an empty string, which adds nothing when appended to a script.
            if (_actionType != EnumActionType.Alter)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            if (IsServer2005OrLater)
            {
                sb.AppendFormat("EXECUTE msdb.dbo.sp_detach_schedule @job_id = {0}, @schedule_id = {1}, @delete_unused_schedule = 1",
                    JobProperties.JobIDVariableName, DoeUtils.IntToScriptString(_id));
            }
            else
            {
                // The server knows the schedule by the name loaded through SetInitialState; the
                // current name is used only when no snapshot was taken.
                sb.AppendFormat("EXECUTE msdb.dbo.sp_delete_jobschedule @job_id = {0}, @name = {1}",
                    JobProperties.JobIDVariableName, DoeUtils.EncloseInScriptString(_initialName ?? _name));
            }
            // Unlike GenerateScript, no line break or GO follows the statement.
            ScriptUtils.AppendSemicolumn(sb, ScriptOptions);
            return sb.ToString();
        }

        private static bool SameValues(int[] values1, int[] values2)
        {
            // A missing array or a different length counts as different, so a schedule without a
            // snapshot is never skipped as unchanged.
            if (values1 == null || values2 == null || values1.Length != values2.Length)
            {
                return false;
            }
            for (int i = 0; i < values1.Length; i++)
            {
                if (values1[i] != values2[i])
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        public override string ToString()
        {
            // Never null, because both the constructor and the Name setter store an empty string
            // in place of null.
            return _name;
        }

        #region Fields

        /// <summary>
        /// Set once in the constructor and may be null; IsServer2005OrLater reads it for every
        /// script.
        /// </summary>
        private readonly IConnection _connection;
        private EnumActionType _actionType;
        private bool _isAttached;
        private int _id;
        private string _name;
        private string _description;
        private bool _enabled;
        /// <summary>
        /// Set by ForceEnabled and never cleared, so every CalculateEditable call keeps Enabled
        /// editable.
        /// </summary>
        private bool _enabledForced;
        private EnumScheduleType _type;
        private DateTime _oneTimeStartDataTime;
        private EnumScheduleFrequencyType _frequencyType;
        private int _recursEveryDay;
        private int _recursEveryWeek;
        private bool _everyWeekOnSunday;
        private bool _everyWeekOnMonday;
        private bool _everyWeekOnTuesday;
        private bool _everyWeekOnWednesday;
        private bool _everyWeekOnThursday;
        private bool _everyWeekOnFriday;
        private bool _everyWeekOnSaturday;
        private int _recursEveryMonth;
        private bool _fixedDayOfMonth;
        private int _recursEveryMonthDay;
        private EnumWeekNumber _everyMonthWeekNumber;
        private EnumScheduleDayOfWeek _everyMonthDayOfWeek;
        private EnumDailyFrequencyType _occursOnce;
        /// <summary>
        /// Created in the constructor and never replaced; the null checks elsewhere only guard its
        /// use.
        /// </summary>
        private readonly DailyOccurenceFrequency _occursManyTimes;
        private DateTime _dailyStartTime;
        private DateTime _dailyEndTime;
        private DateTime _startDate;
        private bool _useEndDate;
        private DateTime _endDate;

        /// <summary>
        /// The snapshot taken by SetInitialState. These fields are null or default until it runs,
        /// which IsNameChanged, IsAltered and SameValues each read as not loaded.
        /// </summary>
        private string _initialName;
        private bool _initialEnabled;
        private int[] _initialValues;

        #endregion
    }
}
