/*
 * Loads the properties of a single operator named by the trl's Schema part and shapes them for a
 * categorized property grid. Init stores the query in a static field that the constructor assigns
 * as Sql, so Init must run before any instance is built, or Sql is null. When the query finishes,
 * QueryDone_EventHandler renames captions, hides the raw date, time and schedule columns, inserts
 * display columns and rewrites row 0 in place. In that rewrite, flags become localized true or
 * false text, date and time pairs become one readable string, and schedule times are stored back
 * as milliseconds. The typed properties read that rewritten row through the lazily filled
 * properties collection, so their parsing depends on those rewrites. CreateControl lays out the
 * grid using the same column names.
 */
#region Includes

using System;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using Quest.Toad.Db;
using Quest.Toad.Norlera;
using Quest.Toad.Grid.Vertical;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Common.Enums;
using Quest.Toad.Trl;
using Quest.Toad.Util;
using Quest.FastData;
using Quest.Toad.SqlServer.Query;
using Quest.Toad.SqlServer.Doe.Utils;
using System.Windows.Forms;

#endregion
namespace Quest.Toad.SqlServer.Trl.Operators
{
    internal sealed class OperatorPropertiesTrl : BaseObjPropertiesTrl
    {
        #region Fields
        /// <summary>
        /// Null until Init runs, and shared by every instance; the constructor copies whatever it
        /// holds at that moment.
        /// </summary>
        private static Sql operatorPropsSql;
        #endregion

        #region Constructors
        /// <summary>
        /// CreateControl is passed to the base constructor as the factory for the view control that
        /// shows these properties.
        /// </summary>
        public OperatorPropertiesTrl(string trl, IConnection conn)
            : base(trl, conn, CreateControl)
        {
            this.HelpFile = "TS20.chm";
            // The topic is a path inside TS20.chm, joined to its folder with a backslash.
            this.HelpTopic = "Operators" + "\\" + "Define_Operator_Properties.htm";

            Name = Strings.GetLocalizedName("Properties");
            Sql = operatorPropsSql;
            // The operator name comes from the parser's Schema slot, not from DatabaseObject.
            Parameters = new object[] { new SqlParameter("@OperatorName", Parser.Schema) };
        }
        #endregion

        #region Props
        /// <summary>
        /// Each getter below calls getProperties when properties is still null. The first read of
        /// any of them triggers the load, and later reads reuse it. The cell is unboxed as int, so
        /// it must hold exactly an int.
        /// </summary>
        public int ID
        {
            get
            {
                if (properties == null)
                    getProperties();

                return (int)properties["OperatorID"];
            }
        }

        public string OperatorName
        {
            get
            {
                if (properties == null)
                    getProperties();

                return (string)properties["Name"];
            }
        }

        public string Category
        {
            get
            {
                if (properties == null)
                    getProperties();

                return (string)properties["Category"];
            }
        }

        /// <summary>
        /// Compares with localizedTrue rather than "1" because QueryDone_EventHandler has already
        /// rewritten the raw flag to localized text. The PagerOnDuty getters rely on the same
        /// rewrite.
        /// </summary>
        public bool Enabled
        {
            get
            {
                if (properties == null)
                    getProperties();

                return ((string)properties["Enabled"]).Equals(localizedTrue);
            }

        }

        public string EmailAddress
        {
            get
            {
                if (properties == null)
                    getProperties();

                return (string)properties["EmailAddress"];
            }
        }

        /// <summary>
        /// The cell holds either a date made by DateTime.ToString or a localized never-emailed
        /// message. The message fails TryParse, which leaves result at DateTime.MinValue, so
        /// MinValue here means the operator was never emailed.
        /// </summary>
        public DateTime LastEmailed
        {
            get
            {
                if (properties == null)
                    getProperties();

                DateTime result;
                DateTime.TryParse((string)properties["LastEmailed"], out result);

                return result;
            }
        }

        public string PagerAddress
        {
            get
            {
                if (properties == null)
                    getProperties();

                return (string)properties["PagerAddress"];
            }
        }

        /// <summary>
        /// Same scheme as LastEmailed: the never-paged message fails to parse, so the result is
        /// DateTime.MinValue.
        /// </summary>
        public DateTime LastPaged
        {
            get
            {
                if (properties == null)
                    getProperties();

                DateTime result;
                DateTime.TryParse((string)properties["LastPaged"], out result);

                return result;
            }
        }

        /// <summary>
        /// True only when the cell equals localizedTrue, which the rewrite sets for a raw value of
        /// exactly "1".
        /// </summary>
        public bool PagerOnDutyMon
        {
            get
            {
                if (properties == null)
                    getProperties();

                return ((string)properties["PagerOnDutyMon"]).Equals(localizedTrue);
            }
        }

        public bool PagerOnDutyTue
        {
            get
            {
                if (properties == null)
                    getProperties();

                return ((string)properties["PagerOnDutyTue"]).Equals(localizedTrue);
            }
        }

        public bool PagerOnDutyWed
        {
            get
            {
                if (properties == null)
                    getProperties();

                return ((string)properties["PagerOnDutyWed"]).Equals(localizedTrue);
            }
        }

        public bool PagerOnDutyThu
        {
            get
            {
                if (properties == null)
                    getProperties();

                return ((string)properties["PagerOnDutyThu"]).Equals(localizedTrue);
            }
        }

        public bool PagerOnDutyFri
        {
            get
            {
                if (properties == null)
                    getProperties();

                return ((string)properties["PagerOnDutyFri"]).Equals(localizedTrue);
            }
        }

        /// <summary>
        /// After the rewrite the cell holds whole milliseconds. For example, a 9:00 start is stored
        /// as 32,400,000 and comes back as a 9-hour TimeSpan.
        /// </summary>
        public TimeSpan WeekdayPagerStartTime
        {
            get
            {
                if (properties == null)
                    getProperties();

                return Utils.MillisecondsToTimeSpan((int)properties["WeekdayPagerStartTime"]);
            }
        }

        public TimeSpan WeekdayPagerEndTime
        {
            get
            {
                if (properties == null)
                    getProperties();

                return Utils.MillisecondsToTimeSpan((int)properties["WeekdayPagerEndTime"]);
            }
        }

        public bool PagerOnDutySat
        {
            get
            {
                if (properties == null)
                    getProperties();

                return ((string)properties["PagerOnDutySat"]).Equals(localizedTrue);
            }
        }

        /// <summary>
        /// Uses the same milliseconds form as the weekday schedule, written back by
        /// QueryDone_EventHandler.
        /// </summary>
        public TimeSpan SatPagerStartTime
        {
            get
            {
                if (properties == null)
                    getProperties();

                return Utils.MillisecondsToTimeSpan((int)properties["SatPagerStartTime"]);
            }
        }

        public TimeSpan SatPagerEndTime
        {
            get
            {
                if (properties == null)
                    getProperties();

                return Utils.MillisecondsToTimeSpan((int)properties["SatPagerEndTime"]);
            }
        }

        public bool PagerOnDutySun
        {
            get
            {
                if (properties == null)
                    getProperties();

                return ((string)properties["PagerOnDutySun"]).Equals(localizedTrue);
            }
        }

        /// <summary>
        /// Uses the same milliseconds form as the weekday and Saturday schedules.
        /// </summary>
        public TimeSpan SunPagerStartTime
        {
            get
            {
                if (properties == null)
                    getProperties();

                return Utils.MillisecondsToTimeSpan((int)properties["SunPagerStartTime"]);
            }
        }

        public TimeSpan SunPagerEndTime
        {
            get
            {
                if (properties == null)
                    getProperties();

                return Utils.MillisecondsToTimeSpan((int)properties["SunPagerEndTime"]);
            }
        }

        public string NetSendAddress
        {
            get
            {
                if (properties == null)
                    getProperties();

                return (string)properties["NetSendAddress"];
            }
        }

        /// <summary>
        /// Uses the same parse scheme as LastEmailed; the never-notified message becomes
        /// DateTime.MinValue.
        /// </summary>
        public DateTime LastNetSend
        {
            get
            {
                if (properties == null)
                    getProperties();

                DateTime result;
                DateTime.TryParse((string)properties["LastNetSend"], out result);

                return result;
            }
        }

        /// <summary>
        /// The boxed value must be a byte exactly, because unboxing any other integer type throws
        /// InvalidCastException. The column is hidden in the grid but still readable here.
        /// </summary>
        public EnumDayOfWeek PagerDays
        {
            get
            {
                if (properties == null)
                    getProperties();

                return (EnumDayOfWeek)(byte)properties["PagerDays"];
            }
        }
        #endregion
	
        #region Other
        /// <summary>
        /// Acts only on a result with columns and at least one row. Otherwise it returns without
        /// calling the base handler.
        /// </summary>
        protected override void QueryDone_EventHandler(object sender, EventArgs e)
        {
            FastTable fastTable = FastTable;
            if (fastTable != null && fastTable.Columns.Count > 0 && fastTable.Rows.Count > 0)
            {
                // Column renames, hides and inserts happen between BeginLoadData and EndLoadData;
                // cell values are written only after EndLoadData.
                fastTable.BeginLoadData();
                // Friendly names for columns
                FastUtil.RenameCaption(fastTable, "OperatorID", Global.GetString(typeof(OperatorPropertiesTrl), "ID"));
                FastUtil.RenameCaption(fastTable, "Name", Global.GetString(typeof(OperatorPropertiesTrl), "Name"));
                FastUtil.RenameCaption(fastTable, "Category", Global.GetString(typeof(OperatorPropertiesTrl), "Category"));
                FastUtil.RenameCaption(fastTable, "Enabled", Global.GetString(typeof(OperatorPropertiesTrl), "Enabled"));

                FastUtil.RenameCaption(fastTable, "EmailAddress", Global.GetString(typeof(OperatorPropertiesTrl), "Email"));
                // The raw date and time columns stay in the table, hidden, because the rewrite
                // below still reads them. The combined column is placed right after LastEmailTime:
                // if that column is at index 6, LastEmailed goes to 7.
                FastUtil.HideColumn(fastTable, "LastEmailDate");
                FastUtil.HideColumn(fastTable, "LastEmailTime");
                int pos = fastTable.Columns.IndexOf("LastEmailTime");
                fastTable.Columns.Insert(++pos, new FastColumn("LastEmailed", typeof(string)));
                FastUtil.RenameCaption(fastTable, "LastEmailed", Global.GetString(typeof(OperatorPropertiesTrl), "Last emailed"));

                // The pager group follows the same pattern: hide the raw LastPagerDate and
                // LastPagerTime pair, then insert a LastPaged text column after the time column.
                FastUtil.RenameCaption(fastTable, "PagerAddress", Global.GetString(typeof(OperatorPropertiesTrl), "Pager"));
                FastUtil.HideColumn(fastTable, "LastPagerDate");
                FastUtil.HideColumn(fastTable, "LastPagerTime");
                pos = fastTable.Columns.IndexOf("LastPagerTime");
                fastTable.Columns.Insert(++pos, new FastColumn("LastPaged", typeof(string)));
                FastUtil.RenameCaption(fastTable, "LastPaged", Global.GetString(typeof(OperatorPropertiesTrl), "Last paged"));
                FastUtil.RenameCaption(fastTable, "PagerOnDutyMon", Global.GetString(typeof(OperatorPropertiesTrl), "Monday"));
                FastUtil.RenameCaption(fastTable, "PagerOnDutyTue", Global.GetString(typeof(OperatorPropertiesTrl), "Tuesday"));
                FastUtil.RenameCaption(fastTable, "PagerOnDutyWed", Global.GetString(typeof(OperatorPropertiesTrl), "Wednesday"));
                FastUtil.RenameCaption(fastTable, "PagerOnDutyThu", Global.GetString(typeof(OperatorPropertiesTrl), "Thursday"));
                FastUtil.RenameCaption(fastTable, "PagerOnDutyFri", Global.GetString(typeof(OperatorPropertiesTrl), "Friday"));
                // The weekday start and end columns stay in the table, hidden, because they are
                // overwritten below with the milliseconds that the TimeSpan getters read.
                FastUtil.HideColumn(fastTable, "WeekdayPagerStartTime");
                FastUtil.HideColumn(fastTable, "WeekdayPagerEndTime");
                pos = fastTable.Columns.IndexOf("WeekdayPagerEndTime");
                fastTable.Columns.Insert(++pos, new FastColumn("WeekdayPagerSched", typeof(string)));
                FastUtil.RenameCaption(fastTable, "WeekdayPagerSched", Global.GetString(typeof(OperatorPropertiesTrl), "Weekday pager schedule"));
                FastUtil.RenameCaption(fastTable, "PagerOnDutySat", Global.GetString(typeof(OperatorPropertiesTrl), "Saturday"));
                FastUtil.HideColumn(fastTable, "SatPagerStartTime");
                FastUtil.HideColumn(fastTable, "SatPagerEndTime");
                pos = fastTable.Columns.IndexOf("SatPagerEndTime");
                fastTable.Columns.Insert(pos, new FastColumn("SatPagerSched", typeof(string)));
                FastUtil.RenameCaption(fastTable, "SatPagerSched", Global.GetString(typeof(OperatorPropertiesTrl), "Saturday pager schedule"));
                FastUtil.RenameCaption(fastTable, "PagerOnDutySun", Global.GetString(typeof(OperatorPropertiesTrl), "Sunday"));
                FastUtil.HideColumn(fastTable, "SunPagerStartTime");
                FastUtil.HideColumn(fastTable, "SunPagerEndTime");
                pos = fastTable.Columns.IndexOf("SunPagerEndTime");
                fastTable.Columns.Insert(++pos, new FastColumn("SunPagerSched", typeof(string)));
                FastUtil.RenameCaption(fastTable, "SunPagerSched", Global.GetString(typeof(OperatorPropertiesTrl), "Sunday pager schedule"));

                // The net send group repeats the email pattern with LastNetSendDate and
                // LastNetSendTime feeding a new LastNetSend text column.
                FastUtil.RenameCaption(fastTable, "NetSendAddress", Global.GetString(typeof(OperatorPropertiesTrl), "Net send"));
                FastUtil.HideColumn(fastTable, "LastNetSendDate");
                FastUtil.HideColumn(fastTable, "LastNetSendTime");
                pos = fastTable.Columns.IndexOf("LastNetSendTime");
                fastTable.Columns.Insert(++pos, new FastColumn("LastNetSend", typeof(string)));
                FastUtil.RenameCaption(fastTable, "LastNetSend", Global.GetString(typeof(OperatorPropertiesTrl), "Last net send"));

                // PagerDays is hidden from the grid but kept in the row for the PagerDays
                // property.
                FastUtil.HideColumn(fastTable, "PagerDays");
                fastTable.EndLoadData();
                // Only row 0 is rewritten; any later rows keep their raw values.
                FastRow row = fastTable.Rows[0];
                // Any value other than the exact string "1", such as "0", becomes localizedFalse.
                // The cell is cast to string, so it must hold text.
                row["Enabled"] = ((string)row["Enabled"]).Equals("1") ? localizedTrue : localizedFalse;
                row["PagerOnDutyMon"] = ((string)row["PagerOnDutyMon"]).Equals("1") ? localizedTrue : localizedFalse;
                row["PagerOnDutyTue"] = ((string)row["PagerOnDutyTue"]).Equals("1") ? localizedTrue : localizedFalse;
                row["PagerOnDutyWed"] = ((string)row["PagerOnDutyWed"]).Equals("1") ? localizedTrue : localizedFalse;
                row["PagerOnDutyThu"] = ((string)row["PagerOnDutyThu"]).Equals("1") ? localizedTrue : localizedFalse;
                row["PagerOnDutyFri"] = ((string)row["PagerOnDutyFri"]).Equals("1") ? localizedTrue : localizedFalse;
                row["PagerOnDutySat"] = ((string)row["PagerOnDutySat"]).Equals("1") ? localizedTrue : localizedFalse;
                row["PagerOnDutySun"] = ((string)row["PagerOnDutySun"]).Equals("1") ? localizedTrue : localizedFalse;
                // Missing date or time fields are read as -1. When the helper yields
                // DateTime.MinValue, the cell gets a localized never text instead of a date, which
                // the LastEmailed property later turns back into MinValue.
                DateTime dateTime = Utils.IntDateTimeToDateTime(DoeUtils.ReadIntField(row, "LastEmailDate", -1), DoeUtils.ReadIntField(row, "LastEmailTime", -1));
                row["LastEmailed"] = dateTime == DateTime.MinValue ? Global.GetString(typeof(OperatorPropertiesTrl), "(Never Emailed)") : dateTime.ToString();
                dateTime = Utils.IntDateTimeToDateTime(DoeUtils.ReadIntField(row, "LastPagerDate", -1), DoeUtils.ReadIntField(row, "LastPagerTime", -1));
                row["LastPaged"] = dateTime == DateTime.MinValue ? Global.GetString(typeof(OperatorPropertiesTrl), "(Never Paged)") : dateTime.ToString();
                dateTime = Utils.IntDateTimeToDateTime(DoeUtils.ReadIntField(row, "LastNetSendDate", -1), DoeUtils.ReadIntField(row, "LastNetSendTime", -1));
                row["LastNetSend"] = dateTime == DateTime.MinValue ? Global.GetString(typeof(OperatorPropertiesTrl), "(Never Notified by Net Send)") : dateTime.ToString();

                // Each schedule is read once as a TimeSpan, shown as a "start - end" string and
                // then written back as whole milliseconds so the TimeSpan getters can rebuild it.
                // The int cast drops fractions, and a full day, 86,400,000, still fits in an int.
                TimeSpan startTimeSpan = Utils.IntTimeToTimeSpan(DoeUtils.ReadIntField(row, "WeekdayPagerStartTime", -1));
                TimeSpan endTimeSpan = Utils.IntTimeToTimeSpan(DoeUtils.ReadIntField(row, "WeekdayPagerEndTime", -1));
                row["WeekdayPagerSched"] = string.Format("{0} - {1}", Utils.TimeSpanToLongTime(startTimeSpan), Utils.TimeSpanToLongTime(endTimeSpan));
                row["WeekdayPagerStartTime"] = (int)startTimeSpan.TotalMilliseconds;
                row["WeekdayPagerEndTime"] = (int)endTimeSpan.TotalMilliseconds;
                startTimeSpan = Utils.IntTimeToTimeSpan(DoeUtils.ReadIntField(row, "SatPagerStartTime", -1));
                endTimeSpan = Utils.IntTimeToTimeSpan(DoeUtils.ReadIntField(row, "SatPagerEndTime", -1));
                row["SatPagerSched"] = string.Format("{0} - {1}", Utils.TimeSpanToLongTime(startTimeSpan), Utils.TimeSpanToLongTime(endTimeSpan));
                row["SatPagerStartTime"] = (int)startTimeSpan.TotalMilliseconds;
                row["SatPagerEndTime"] = (int)endTimeSpan.TotalMilliseconds;
                startTimeSpan = Utils.IntTimeToTimeSpan(DoeUtils.ReadIntField(row, "SunPagerStartTime", -1));
                endTimeSpan = Utils.IntTimeToTimeSpan(DoeUtils.ReadIntField(row, "SunPagerEndTime", -1));
                row["SunPagerSched"] = string.Format("{0} - {1}", Utils.TimeSpanToLongTime(startTimeSpan), Utils.TimeSpanToLongTime(endTimeSpan));
                row["SunPagerStartTime"] = (int)startTimeSpan.TotalMilliseconds;
                row["SunPagerEndTime"] = (int)endTimeSpan.TotalMilliseconds;

                // If we don't want the results to look like a query, we need to call the base 
                // class' event handler to clean everything up
                base.QueryDone_EventHandler(sender, e);
            }
        }
        #endregion
        #region Static members
        /// <summary>
        /// Reuses or builds the grid control through CheckControl, then clears and rebuilds its
        /// categories and fields on each call, so a previous layout does not carry over. Field
        /// names must match table columns, including LastEmailed and LastNetSend, which exist only
        /// after QueryDone_EventHandler inserts them.
        /// </summary>
        public static Control CreateControl(ShowTrl trl, Control oldControl)
        {
            BasePropertyViewControl propControl = BasePropertyViewControl.CheckControl(trl, oldControl);
            propControl.Categories.Clear();
            propControl.Fields.Clear();
            VerticalGridCategory generalCategory = propControl.Categories.Add(Global.GetString(typeof(OperatorPropertiesTrl), "General"));
            VerticalGridCategory emailCategory = propControl.Categories.Add(Global.GetString(typeof(OperatorPropertiesTrl), "Email Notification"));
            VerticalGridCategory pagerCategory = propControl.Categories.Add(Global.GetString(typeof(OperatorPropertiesTrl), "Pager Notification"));
            VerticalGridCategory netSendCategory = propControl.Categories.Add(Global.GetString(typeof(OperatorPropertiesTrl), "Net Send Notification"));
            // No pager field is added by name below; the pager category is used only as the
            // default category.
            propControl.DefaultCategory = pagerCategory;
            propControl.Fields.Add("OperatorID", generalCategory);
            propControl.Fields.Add("Name", generalCategory);
            propControl.Fields.Add("Category", generalCategory);
            propControl.Fields.Add("Enabled", generalCategory);

            propControl.Fields.Add("EmailAddress", emailCategory);
            propControl.Fields.Add("LastEmailed", emailCategory);

            propControl.Fields.Add("NetSendAddress", netSendCategory);
            propControl.Fields.Add("LastNetSend", netSendCategory);
            // The Trl is attached only after the categories and fields are in place.
            propControl.Trl = (ITrl)trl;
            return propControl;
        }

        /// <summary>
        /// Calling Init again replaces operatorPropsSql with a new Sql; instances already built
        /// keep the one they copied.
        /// </summary>
        public static void Init()
        {
            // Define SQL
            operatorPropsSql = new Sql(typeof(OperatorPropertiesTrl), "OperatorProperties", "List Operator Properties", Quest.Toad.SqlServer.Query.Operators.OperatorProps, "SqlServer", "8.0");
        }
        #endregion
    }
}
