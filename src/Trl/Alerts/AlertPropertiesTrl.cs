/*
 * Shows the properties of one SQL Server Agent alert in a vertical property grid, grouped into
 * categories. Init registers the SQL text per server version, and the constructor hands that Sql
 * and an @Name parameter to the base class. When the query returns, OnQueryDone reshapes the first
 * row: it hides raw integer and packed columns and inserts readable string columns beside them,
 * such as dates, notification flags and the split performance condition. CreateControl then binds
 * those columns to grid categories. The public properties read the reshaped row back, so several
 * of them depend on the strings that OnQueryDone wrote.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using Quest.FastData;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Alerts;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.Toad.Grid.Vertical;
using Quest.Toad.SqlServer.Doe.Common;
using Torritix.Common.Attributes;

namespace Quest.Toad.SqlServer.Trl.Alerts
{
    public sealed class AlertPropertiesTrl : BaseObjPropertiesActionTrl
    {
        #region Constructor

        /// <summary>
        /// Shared query definition built by Init. Every instance copies this reference in its
        /// constructor, so Init must run before the first instance is created or Sql is left null.
        /// </summary>
        private static Sql alertPropertiesSql;

        /// <summary>
        /// CreateControl is passed to the base class as the factory for the grid control that shows
        /// this trl's result.
        /// </summary>
        public AlertPropertiesTrl(string trl, IConnection conn) : base(trl, conn, CreateControl)
        {
            HelpFile = "JobScheduler.chm";
            HelpTopic = "2";
            Name = Strings.GetLocalizedName("Properties");
            Sql = alertPropertiesSql;
            // The alert is looked up by name, and the name is taken from the Schema part of the
            // parsed trl.
            Parameters = new object[] { new SqlParameter("@Name", (object)Parser.Schema) };
        }

        #endregion

        #region Attributes

        public int ID
        {
            get { return (int)this.GetProperties()["AlertID"]; }
        }

        public string AlertName
        {
            get { return (string)this.GetProperties()["Name"]; }
        }

        public string EventSource
        {
            get { return (string)this.GetProperties()["EventSource"]; }
        }

        /// <summary>
        /// Returns the raw hidden MessageNumber column as text, not the MessageNumberStr display
        /// column, so non-event alerts give the stored number rather than the n/a text.
        /// </summary>
        public string MessageNumber
        {
            get { return this.GetProperties()["MessageNumber"].ToString(); }
        }

        public int IntMessageNumber
        {
            get { return (int)this.GetProperties()["MessageNumber"]; }
        }

        /// <summary>
        /// Maps the raw SeverityLevel integer to the enum member whose script string parses to the
        /// same number. Any nonzero message number returns Information2 straight away, and so does
        /// a severity with no matching member.
        /// </summary>
        public EnumSeverityLevel SeverityLevel
        {
            get
            {
                EnumSeverityLevel result = EnumSeverityLevel.Information2;
                // A nonzero message number means the alert is defined by message number, so the
                // severity column is not consulted.
                if (this.IntMessageNumber != 0)
                {
                    return result;
                }
                int rawLevel = (int)this.GetProperties()["SeverityLevel"];
                foreach (EnumSeverityLevel level in Enum.GetValues(typeof(EnumSeverityLevel)))
                {
                    // Each member's script string must parse as an integer, otherwise int.Parse
                    // throws here.
                    if (int.Parse(AttributeUtils.GetScriptString(level)) == rawLevel)
                    {
                        result = level;
                        break;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// OnQueryDone replaces the raw "1" or other value with localized true or false text, so
        /// this compares against the localized true string and not against "1".
        /// </summary>
        public bool Enabled
        {
            get { return ((string)this.GetProperties()["Enabled"]).Equals(this.localizedTrue); }
        }

        public int DelayBetweenResponses
        {
            get { return (int)this.GetProperties()["DelayBetweenResponses"]; }
        }

        public int LastOccurrenceDate
        {
            get { return (int)this.GetProperties()["LastOccurrenceDate"]; }
        }

        public int LastOccurrenceTime
        {
            get { return (int)this.GetProperties()["LastOccurrenceTime"]; }
        }

        /// <summary>
        /// Parses the display string built in OnQueryDone. When the text does not parse, for
        /// example the localized "(Never occurred)" placeholder, TryParse leaves the result at
        /// DateTime.MinValue.
        /// </summary>
        public DateTime LastOccurred
        {
            get
            {
                DateTime result;
                DateTime.TryParse((string)this.GetProperties()["LastOccurred"], out result);
                return result;
            }
        }

        public int LastResponseDate
        {
            get { return (int)this.GetProperties()["LastResponseDate"]; }
        }

        public int LastResponseTime
        {
            get { return (int)this.GetProperties()["LastResponseTime"]; }
        }

        public DateTime LastResponded
        {
            get
            {
                DateTime result;
                DateTime.TryParse((string)this.GetProperties()["LastResponded"], out result);
                return result;
            }
        }

        public string NotificationMessage
        {
            get { return (string)this.GetProperties()["NotificationMessage"]; }
        }

        /// <summary>
        /// Cast straight to byte, so the column must hold a byte value. The individual flags are
        /// decoded into the Email, Pager and NetSend columns.
        /// </summary>
        public byte IncludeEventDescription
        {
            get { return (byte)this.GetProperties()["IncludeEventDescription"]; }
        }

        /// <summary>
        /// An empty database name is reported as the all-databases constant, matching what
        /// OnQueryDone writes for event alerts. For other alert types the column already holds the
        /// n/a text.
        /// </summary>
        public string DatabaseName
        {
            get
            {
                string result = (string)this.GetProperties()["DatabaseName"];
                if (result == String.Empty)
                {
                    result = ConstStrings.ALL_DB;
                }
                return result;
            }
        }

        public string EventDescriptionKeyword
        {
            get { return (string)this.GetProperties()["EventDescriptionKeyword"]; }
        }

        public int OccurrenceCount
        {
            get { return (int)this.GetProperties()["OccurrenceCount"]; }
        }

        /// <summary>
        /// Like LastOccurred, a value that does not parse (such as the "(Never reset)" text) yields
        /// DateTime.MinValue.
        /// </summary>
        public DateTime CountReset
        {
            get
            {
                DateTime result;
                DateTime.TryParse((string)this.GetProperties()["CountReset"], out result);
                return result;
            }
        }

        public string JobID
        {
            get { return this.GetProperties()["JobID"].ToString(); }
        }

        public string JobName
        {
            get { return (string)this.GetProperties()["JobName"]; }
        }

        public int HasNotification
        {
            get { return (int)this.GetProperties()["HasNotification"]; }
        }

        /// <summary>
        /// Reads the flag column that OnQueryDone derives from bit 0 of IncludeEventDescription, as
        /// localized true or false text.
        /// </summary>
        public bool NotifiedByEmail
        {
            get { return ((string)this.GetProperties()["Email"]).Equals(this.localizedTrue); }
        }

        /// <summary>
        /// Derived from bit 1 of IncludeEventDescription.
        /// </summary>
        public bool NotifiedByPager
        {
            get { return ((string)this.GetProperties()["Pager"]).Equals(this.localizedTrue); }
        }

        /// <summary>
        /// Derived from bit 2 of IncludeEventDescription.
        /// </summary>
        public bool NotifiedByNetSend
        {
            get { return ((string)this.GetProperties()["NetSend"]).Equals(this.localizedTrue); }
        }

        /// <summary>
        /// These performance fields are pieces of the pipe-separated PerformanceCondition column.
        /// They are empty if a piece is missing, and hold n/a text for non-performance alerts.
        /// </summary>
        public string PerformanceObject
        {
            get { return (string)this.GetProperties()["PerformanceObject"]; }
        }

        public string PerformanceCounter
        {
            get { return (string)this.GetProperties()["PerformanceCounter"]; }
        }

        public string PerformanceInstance
        {
            get { return (string)this.GetProperties()["PerformanceInstance"]; }
        }

        /// <summary>
        /// Finds the enum member whose script string equals the stored condition text. Text that
        /// matches no member, including the n/a text, falls back to FallsBelow.
        /// </summary>
        public EnumCounterConditions PerformanceCounterCondition
        {
            get
            {
                string rawData = (string)this.GetProperties()["PerformanceCounterCondition"];
                EnumCounterConditions result = EnumCounterConditions.FallsBelow;
                foreach (EnumCounterConditions condition in Enum.GetValues(typeof(EnumCounterConditions)))
                {
                    if (AttributeUtils.GetScriptString(condition) == rawData)
                    {
                        result = condition;
                        break;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Parses the counter value piece of the performance condition. Anything that is not an
        /// integer, such as an empty piece or the n/a text, gives 1.
        /// </summary>
        public int Value
        {
            get
            {
                int result;
                string rawData = (string)this.GetProperties()["PerformanceCounterValue"];
                if (!int.TryParse(rawData, out result))
                {
                    result = 1;
                }
                return result;
            }
        }

        public string CategoryName
        {
            get { return (string)this.GetProperties()["CategoryName"]; }
        }

        /// <summary>
        /// The WMI columns are used only for server major version 9 and later, in step with the 9.0
        /// query registered in Init and the WMI category in CreateControl. Older servers get an
        /// empty string without touching the row.
        /// </summary>
        public string WmiNamespace
        {
            get
            {
                if (this.Connection.Version.Major >= 9)
                {
                    return (string)this.GetProperties()["WmiNamespace"];
                }
                return string.Empty;

            }
        }

        public string WmiQuery
        {
            get
            {
                if (this.Connection.Version.Major >= 9)
                {
                    return (string)this.GetProperties()["WmiQuery"];
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Raw type 2 is a performance alert and 4 is a WMI alert. Every other value, including 1,
        /// 3 and 0, is treated as a SQL Server event alert.
        /// </summary>
        public EnumAlertType AlertType
        {
            get
            {
                int type = (int)this.GetProperties()["AlertType"];
                switch (type)
                {
                    case 2:
                        return EnumAlertType.SqlServerPerfomanceConditon;
                    case 4:
                        return EnumAlertType.WmiEvent;
                    default:
                        return EnumAlertType.SqlServerEvent;
                }
            }
        }

        public string AlertTypeDescr
        {
            get { return (string)this.GetProperties()["AlertTypeDescr"]; }
        }

        #endregion

        #region ShowBaseTrl Members

        /// <summary>
        /// Runs only when the query returned at least one row, and only row 0 is reshaped. The raw
        /// columns are kept but hidden so the properties above can still read them. Display columns
        /// are inserted right after them and filled below. The base handler is then called on the
        /// finished table before EndLoadData.
        /// </summary>
        protected override void OnQueryDone(object sender, FastTable table)
        {
            if (table.Rows.Count > 0)
            {
                table.BeginLoadData();

                FastUtil.RenameCaption(table, "AlertID", Global.GetString(typeof(AlertPropertiesTrl), "ID"));
                FastUtil.RenameCaption(table, "Name", Global.GetString(typeof(AlertPropertiesTrl), "Name"));
                FastUtil.RenameCaption(table, "EventSource", Global.GetString(typeof(AlertPropertiesTrl), "Event source"));
                FastUtil.HideColumn(table, "MessageNumber");
                FastUtil.HideColumn(table, "SeverityLevel");
                // The new columns are placed by pre-incrementing the index of the last hidden
                // column. If SeverityLevel sits at index 5, MessageNumberStr goes to 6 and
                // SeverityLevelStr to 7.
                int index = table.Columns.IndexOf("SeverityLevel");
                table.Columns.Insert(++index, new FastColumn("MessageNumberStr", typeof(string)));
                FastUtil.RenameCaption(table, "MessageNumberStr", Global.GetString(typeof(AlertPropertiesTrl), "Message number"));
                table.Columns.Insert(++index, new FastColumn("SeverityLevelStr", typeof(string)));
                FastUtil.RenameCaption(table, "SeverityLevelStr", Global.GetString(typeof(AlertPropertiesTrl), "Severity"));
                FastUtil.RenameCaption(table, "Enabled", Global.GetString(typeof(AlertPropertiesTrl), "Enabled"));
                FastUtil.RenameCaption(table, "DelayBetweenResponses", Global.GetString(typeof(AlertPropertiesTrl), "Delay between responses"));
                FastUtil.HideColumn(table, "LastOccurrenceDate");
                FastUtil.HideColumn(table, "LastOccurrenceTime");
                index = table.Columns.IndexOf("LastOccurrenceTime");
                table.Columns.Insert(++index, new FastColumn("LastOccurred", typeof(string)));
                FastUtil.RenameCaption(table, "LastOccurred", Global.GetString(typeof(AlertPropertiesTrl), "Date of last alert"));
                FastUtil.HideColumn(table, "LastResponseDate");
                FastUtil.HideColumn(table, "LastResponseTime");
                index = table.Columns.IndexOf("LastResponseTime");
                table.Columns.Insert(++index, new FastColumn("LastResponded", typeof(string)));
                FastUtil.RenameCaption(table, "LastResponded", Global.GetString(typeof(AlertPropertiesTrl), "Date of last response"));
                FastUtil.RenameCaption(table, "NotificationMessage", Global.GetString(typeof(AlertPropertiesTrl), "Notification message"));
                FastUtil.HideColumn(table, "IncludeEventDescription");
                index = table.Columns.IndexOf("IncludeEventDescription");
                table.Columns.Insert(++index, new FastColumn("Email", typeof(string)));
                FastUtil.RenameCaption(table, "Email", Global.GetString(typeof(AlertPropertiesTrl), "Email"));
                table.Columns.Insert(++index, new FastColumn("Pager", typeof(string)));
                FastUtil.RenameCaption(table, "Pager", Global.GetString(typeof(AlertPropertiesTrl), "Pager"));
                table.Columns.Insert(++index, new FastColumn("NetSend", typeof(string)));
                FastUtil.RenameCaption(table, "NetSend", Global.GetString(typeof(AlertPropertiesTrl), "Net send"));
                FastUtil.RenameCaption(table, "DatabaseName", Global.GetString(typeof(AlertPropertiesTrl), "Database"));
                FastUtil.RenameCaption(table, "EventDescriptionKeyword", Global.GetString(typeof(AlertPropertiesTrl), "Description of the SQL Server error in the Windows application log must be like"));
                FastUtil.RenameCaption(table, "OccurrenceCount", Global.GetString(typeof(AlertPropertiesTrl), "Number of occurrences"));
                FastUtil.HideColumn(table, "CountResetDate");
                FastUtil.HideColumn(table, "CountResetTime");
                index = table.Columns.IndexOf("CountResetTime");
                table.Columns.Insert(++index, new FastColumn("CountReset", typeof(string)));
                FastUtil.RenameCaption(table, "CountReset", Global.GetString(typeof(AlertPropertiesTrl), "Count reset"));
                FastUtil.RenameCaption(table, "JobID", Global.GetString(typeof(AlertPropertiesTrl), "Job ID"));
                FastUtil.RenameCaption(table, "JobName", Global.GetString(typeof(AlertPropertiesTrl), "Job"));
                FastUtil.RenameCaption(table, "HasNotification", Global.GetString(typeof(AlertPropertiesTrl), "Has notification"));
                FastUtil.HideColumn(table, "PerformanceCondition");
                index = table.Columns.IndexOf("PerformanceCondition");
                table.Columns.Insert(++index, new FastColumn("PerformanceObject", typeof(string)));
                FastUtil.RenameCaption(table, "PerformanceObject", Global.GetString(typeof(AlertPropertiesTrl), "Object"));
                table.Columns.Insert(++index, new FastColumn("PerformanceCounter", typeof(string)));
                FastUtil.RenameCaption(table, "PerformanceCounter", Global.GetString(typeof(AlertPropertiesTrl), "Counter"));
                table.Columns.Insert(++index, new FastColumn("PerformanceInstance", typeof(string)));
                FastUtil.RenameCaption(table, "PerformanceInstance", Global.GetString(typeof(AlertPropertiesTrl), "Instance"));
                table.Columns.Insert(++index, new FastColumn("PerformanceCounterCondition", typeof(string)));
                FastUtil.RenameCaption(table, "PerformanceCounterCondition", Global.GetString(typeof(AlertPropertiesTrl), "Counter condition"));
                table.Columns.Insert(++index, new FastColumn("PerformanceCounterValue", typeof(string)));
                FastUtil.RenameCaption(table, "PerformanceCounterValue", Global.GetString(typeof(AlertPropertiesTrl), "Counter value"));
                FastUtil.RenameCaption(table, "CategoryName", Global.GetString(typeof(AlertPropertiesTrl), "Category"));
                if (this.Connection.Version.Major >= 9)
                {
                    FastUtil.RenameCaption(table, "WmiNamespace", Global.GetString(typeof(AlertPropertiesTrl), "Namespace"));
                    FastUtil.RenameCaption(table, "WmiQuery", Global.GetString(typeof(AlertPropertiesTrl), "Query"));
                }

                FastUtil.HideColumn(table, "AlertType");
                // Unlike the other derived columns, the type description is appended at the end of
                // the table.
                table.Columns.Add("AlertTypeDescr");
                FastUtil.RenameCaption(table, "AlertTypeDescr", Global.GetString(typeof(AlertPropertiesTrl), "Alert type"));

                FastRow row = table.Rows[0];
                // The raw Enabled value is text; only "1" becomes localized true, and any other
                // value becomes localized false.
                row["Enabled"] = ((string)row["Enabled"]).Equals("1")
                                     ? localizedTrue
                                     : localizedFalse;

                // Date and time are stored as separate integers, with missing values read as 0. A
                // combined result of DateTime.MinValue is shown as the localized "never" text
                // instead of a date. The same pattern repeats for the response and count-reset
                // pairs.
                DateTime dt =
                    Utils.IntDateTimeToDateTime(DoeUtils.ReadIntField(row, "LastOccurrenceDate", 0),
                                                DoeUtils.ReadIntField(row, "LastOccurrenceTime", 0));
                row["LastOccurred"] = dt == DateTime.MinValue
                                          ? Global.GetString(typeof(AlertPropertiesTrl), "(Never occurred)")
                                          : dt.ToString();
                dt =
                    Utils.IntDateTimeToDateTime(DoeUtils.ReadIntField(row, "LastResponseDate", 0),
                                                DoeUtils.ReadIntField(row, "LastResponseTime", 0));
                row["LastResponded"] = dt == DateTime.MinValue
                                           ? Global.GetString(typeof(AlertPropertiesTrl), "(Never responded)")
                                           : dt.ToString();
                dt =
                    Utils.IntDateTimeToDateTime(DoeUtils.ReadIntField(row, "CountResetDate", 0),
                                                DoeUtils.ReadIntField(row, "CountResetTime", 0));
                row["CountReset"] = dt == DateTime.MinValue
                                        ? Global.GetString(typeof(AlertPropertiesTrl), "(Never reset)")
                                        : dt.ToString();

                //IncludeEventDescription: 1 = email, 2 = pager, 4 = net send
                int includeEvDescr = DoeUtils.ReadIntField(row, "IncludeEventDescription", 0);
                // Example: a stored value of 5 sets Email (5 & 1 = 1), clears Pager ((5 >> 1) & 1
                // = 0) and sets NetSend ((5 >> 2) & 1 = 1).
                row["Email"] = ((includeEvDescr & 1) == 1) ? localizedTrue : localizedFalse;
                row["Pager"] = (((includeEvDescr >> 1) & 1) == 1) ? localizedTrue : localizedFalse;
                row["NetSend"] = (((includeEvDescr >> 2) & 1) == 1) ? localizedTrue : localizedFalse;

                //AlertType: 1 and 3 = SqlServer Event, 2 = Perfomance, 4 = WMI
                int iAlertType = DoeUtils.ReadIntField(row, "AlertType", 0);
                // There is no default branch, so an alert type outside 1 to 4 leaves
                // AlertTypeDescr unset.
                switch (iAlertType)
                {
                    case 1:
                    case 3:
                        row["AlertTypeDescr"] = Global.GetString(typeof(AlertPropertiesTrl), "SQL Server event alert");
                        break;
                    case 2:
                        row["AlertTypeDescr"] = Global.GetString(typeof(AlertPropertiesTrl), "SQL Server performance alert");
                        break;
                    case 4:
                        row["AlertTypeDescr"] = Global.GetString(typeof(AlertPropertiesTrl), "WMI event alert");
                        break;
                }

                string tempStr;

                // Only event alerts show their database, message number and severity. The numbers
                // are copied into the string columns because the raw integer columns are hidden.
                if (iAlertType == 1 || iAlertType == 3)
                {
                    tempStr = (string)row["DatabaseName"];
                    // An empty database name stands for all databases and is shown as the
                    // all-databases constant.
                    row["DatabaseName"] = (tempStr == string.Empty ? ConstStrings.ALL_DB : tempStr);
                    row["MessageNumberStr"] = DoeUtils.ReadIntField(row, "MessageNumber", 0).ToString();
                    row["SeverityLevelStr"] = DoeUtils.ReadIntField(row, "SeverityLevel", 0).ToString();
                }
                else
                {
                    //if not "sql server event" type of alert, show n/a values instead of zeros
                    row["DatabaseName"] = row["EventDescriptionKeyword"] = row["MessageNumberStr"] = row["SeverityLevelStr"] = this.localizedNA;
                }

                // The fields are cleared first so that a condition with fewer than five pieces
                // leaves the rest empty. Example: "A|B|C|>|10" gives object A, counter B, instance
                // C, condition ">" and value "10"; "A|B" fills only object and counter.
                if (iAlertType == 2)
                {
                    row["PerformanceObject"] = string.Empty;
                    row["PerformanceCounter"] = string.Empty;
                    row["PerformanceInstance"] = string.Empty;
                    row["PerformanceCounterCondition"] = string.Empty;
                    row["PerformanceCounterValue"] = string.Empty;
                    string[] perfFieldSplitted = new string[0];
                    perfFieldSplitted = ((string)row["PerformanceCondition"]).Split(new char[] { '|' });

                    if (perfFieldSplitted.Length > 0)
                    {
                        row["PerformanceObject"] = perfFieldSplitted[0];
                    }
                    if (perfFieldSplitted.Length > 1)
                    {
                        row["PerformanceCounter"] = perfFieldSplitted[1];
                    }
                    if (perfFieldSplitted.Length > 2)
                    {
                        row["PerformanceInstance"] = perfFieldSplitted[2];
                    }
                    if (perfFieldSplitted.Length > 3)
                    {
                        row["PerformanceCounterCondition"] = perfFieldSplitted[3];
                    }
                    if (perfFieldSplitted.Length > 4)
                    {
                        row["PerformanceCounterValue"] = perfFieldSplitted[4];
                    }
                }
                else
                {
                    // Non-performance alerts show n/a in all five performance fields, which the
                    // PerformanceCounterCondition and Value properties then turn into their
                    // fallbacks.
                    row["PerformanceObject"] = row["PerformanceCounter"] = row["PerformanceInstance"]
                     = row["PerformanceCounterCondition"] = row["PerformanceCounterValue"] = this.localizedNA;
                }

                // The WMI columns exist only for version 9 and later, so this is guarded by
                // version as well as by type. WMI alerts keep their real namespace and query.
                if (iAlertType != 4 && this.Connection.Version.Major >= 9)  // Not a WMI Event
                {
                    row["WmiNamespace"] = row["WmiQuery"] = this.localizedNA;
                }

                // The base handler runs after every derived value is in place, and loading is
                // ended only after that.
                base.OnQueryDone(sender, table);
                table.EndLoadData();
            }
        }

        /// <summary>
        /// Gets the property view from CheckControl for this trl and the previous control, then
        /// clears its categories and fields so a repeat call does not add them twice. General is
        /// the default category. Only the history, notification, event, performance and WMI fields
        /// are assigned explicitly here.
        /// </summary>
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            BasePropertyViewControl control = BasePropertyViewControl.CheckControl(trl, oldControl);
            control.Categories.Clear();
            control.Fields.Clear();

            VerticalGridCategory general = control.Categories.Add(Global.GetString(typeof(AlertPropertiesTrl), "General"));
            VerticalGridCategory history = control.Categories.Add(Global.GetString(typeof(AlertPropertiesTrl), "History"));
            VerticalGridCategory notify = control.Categories.Add(Global.GetString(typeof(AlertPropertiesTrl), "Notification"));
            VerticalGridCategory sqlServerEvent = control.Categories.Add(Global.GetString(typeof(AlertPropertiesTrl), "SQL Server Event"));
            VerticalGridCategory performanceConditionEvent = control.Categories.Add(Global.GetString(typeof(AlertPropertiesTrl), "Performance Condition Event"));
            // Stays null below version 9. The WMI fields are added under the same version check,
            // so null is never passed as a category.
            VerticalGridCategory wmi = null;
            if (trl.Connection.Version.Major >= 9)
            {
                wmi = control.Categories.Add(Global.GetString(typeof(AlertPropertiesTrl), "WMI Event"));
            }

            control.DefaultCategory = general;

            control.Fields.Add("LastOccurred", history);
            control.Fields.Add("LastResponded", history);
            control.Fields.Add("OccurrenceCount", history);
            control.Fields.Add("CountReset", history);

            control.Fields.Add("Email", notify);
            control.Fields.Add("Pager", notify);
            control.Fields.Add("NetSend", notify);

            // The grid shows the derived string columns here, not the hidden raw MessageNumber and
            // SeverityLevel columns.
            control.Fields.Add("MessageNumberStr", sqlServerEvent);
            control.Fields.Add("SeverityLevelStr", sqlServerEvent);
            control.Fields.Add("DatabaseName", sqlServerEvent);
            control.Fields.Add("EventDescriptionKeyword", sqlServerEvent);

            control.Fields.Add("PerformanceObject", performanceConditionEvent);
            control.Fields.Add("PerformanceCounter", performanceConditionEvent);
            control.Fields.Add("PerformanceInstance", performanceConditionEvent);
            control.Fields.Add("PerformanceCounterCondition", performanceConditionEvent);
            control.Fields.Add("PerformanceCounterValue", performanceConditionEvent);

            if (trl.Connection.Version.Major >= 9)
            {
                control.Fields.Add("WmiNamespace", wmi);
                control.Fields.Add("WmiQuery", wmi);
            }

            // The trl is attached after the layout is built, and the same control instance is
            // returned to the caller.
            control.Trl = trl;
            return control;
        }

        #endregion

        #region Other functions

        /// <summary>
        /// Builds the shared query before any instance is constructed. It registers the 2000 query
        /// text under "SqlServer" version "8.0" and adds the 2005 text for version "9.0", which
        /// brings the WMI columns that the version 9 checks above rely on.
        /// </summary>
        public static void Init()
        {
            alertPropertiesSql = new Sql(typeof(AlertPropertiesTrl), "AlertProperties", "Display Alert Properties",
                                            Quest.Toad.SqlServer.Query.Alerts.AlertProperties2K, "SqlServer", "8.0");
            alertPropertiesSql.Add(Quest.Toad.SqlServer.Query.Alerts.AlertProperties2005, "SqlServer", "9.0");
        }

        #endregion
    }
}
