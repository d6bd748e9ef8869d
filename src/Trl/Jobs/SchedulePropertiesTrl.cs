/*
 * Shows the properties of one job schedule, identified by the schedule ID held in the TRL's Schema
 * part, using a single query registered for SQL Server 9.0. When the query completes, the result
 * columns get localized captions and two columns are hidden before the base handler runs. Each
 * typed property loads the properties row on first use through the inherited getProperties, then
 * casts one named column to its type. That cast assumes the column holds exactly that type.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;

using Quest.FastData;
using Quest.Toad;
using Quest.Toad.Db;
using Quest.Toad.Trl;
using Quest.Toad.SqlServer.Common;
using Quest.Toad.SqlServer.Doe.Utils;
using Quest.Toad.SqlServer.LiveCache;
using Quest.Toad.Util;
using Quest.Toad.SqlServer.Query;

namespace Quest.Toad.SqlServer.Trl.Jobs {
    /// <summary>
    /// Trl for retrieve schedule properties
    /// </summary>
    internal sealed class SchedulePropertiesTrl : BaseObjPropertiesTrl
    {
        /// <summary>
        /// Set by Init and copied into every instance by the constructor, so Init has to run before
        /// any instance is created.
        /// </summary>
        private static Sql schedulePropertiesSql;

        static public void Init()
        {
            // Only a 9.0 variant is registered for this query.
            schedulePropertiesSql = new Sql(typeof(SchedulePropertiesTrl), "ScheduleProperties", "Display Schedule Properties", Quest.Toad.SqlServer.Query.Jobs.ScheduleProperties2005, "SqlServer", "9.0");
        }

        public SchedulePropertiesTrl(string trl, IConnection conn)
            : base(trl, conn)
        {
            // Sets the help file and topic shown for this view.
            HelpFile = "JobScheduler.chm";
            HelpTopic = "14";
            Name = Strings.GetLocalizedName("Properties");
            Sql = schedulePropertiesSql;
            // The Schema part of the TRL carries the schedule ID, which is passed as @ScheduleID.
            Parameters = new SqlParameter[] { new SqlParameter("@ScheduleID", Parser.Schema) };
        }

        /// <summary>
        /// Captions are changed by column name. When FastTable is null, nothing happens here, not
        /// even the base handler.
        /// </summary>
        protected override void QueryDone_EventHandler(object sender, EventArgs e) {
            FastTable table = FastTable;
            if (table != null) {
                FastUtil.RenameCaption(table, "ScheduleID",                 Global.GetString(typeof(SchedulePropertiesTrl), "ID"));
                FastUtil.RenameCaption(table, "ScheduleUniqueID",           Global.GetString(typeof(SchedulePropertiesTrl), "Schedule Unique ID"));
                // OriginatingServerID and OwnerSID are hidden from display rather than captioned.
                FastUtil.HideColumn(   table, "OriginatingServerID");
                FastUtil.RenameCaption(table, "Name",                       Global.GetString(typeof(SchedulePropertiesTrl), "Name"));
                FastUtil.HideColumn(   table, "OwnerSID");
                FastUtil.RenameCaption(table, "Enabled",                    Global.GetString(typeof(SchedulePropertiesTrl), "Enabled"));
                FastUtil.RenameCaption(table, "FrequencyType",              Global.GetString(typeof(SchedulePropertiesTrl), "Frequency Type"));
                FastUtil.RenameCaption(table, "FrequencyInterval",          Global.GetString(typeof(SchedulePropertiesTrl), "Frequency Interval"));
                FastUtil.RenameCaption(table, "FrequencySubdayType",        Global.GetString(typeof(SchedulePropertiesTrl), "Frequency Subday Type"));
                FastUtil.RenameCaption(table, "FrequencySubdayInterval",    Global.GetString(typeof(SchedulePropertiesTrl), "Frequency Subday Interval"));
                FastUtil.RenameCaption(table, "FrequencyRelativeInterval",  Global.GetString(typeof(SchedulePropertiesTrl), "Frequency Relative Interval"));
                FastUtil.RenameCaption(table, "FrequencyRecurrenceFactor",  Global.GetString(typeof(SchedulePropertiesTrl), "Frequency Recurrence Factor"));
                FastUtil.RenameCaption(table, "ActiveStartDate",            Global.GetString(typeof(SchedulePropertiesTrl), "Active Start Date"));
                FastUtil.RenameCaption(table, "ActiveEndDate",              Global.GetString(typeof(SchedulePropertiesTrl), "Active End Date"));
                FastUtil.RenameCaption(table, "ActiveStartTime",            Global.GetString(typeof(SchedulePropertiesTrl), "Active Start Time"));
                FastUtil.RenameCaption(table, "ActiveEndTime",              Global.GetString(typeof(SchedulePropertiesTrl), "Active End Time"));
                // DateCreated and DateModified get the captions "Creation Date" and "Modification
                // Date", which differ from the column names.
                FastUtil.RenameCaption(table, "DateCreated",                Global.GetString(typeof(SchedulePropertiesTrl), "Creation Date"));
                FastUtil.RenameCaption(table, "DateModified",               Global.GetString(typeof(SchedulePropertiesTrl), "Modification Date"));
                FastUtil.RenameCaption(table, "VersionNumber",              Global.GetString(typeof(SchedulePropertiesTrl), "Version Number"));
                // The base handler runs only after every caption and visibility change is applied.
                base.QueryDone_EventHandler(sender, e);
            }
        }

        /// <summary>
        /// Every property below follows the same lazy pattern: it loads properties once if they are
        /// still null, then reads one column.
        /// </summary>
        public int ID
        {
            get
            {
                if (properties == null)
                    getProperties();
                return (int)properties["ScheduleID"];
            }
        }

        public byte[] UniqueID 
        { 
            get 
            {
                if (properties == null)
                    getProperties();
                // The unique ID comes back as SqlBytes and is unwrapped to a byte array through
                // Value.
                return ((SqlBytes)properties["ScheduleUniqueID"]).Value;
            } 
        }

        public string ScheduleName 
        { 
            get 
            {
                if (properties == null)
                    getProperties();
                return (string)properties["Name"]; 
            } 
        }

        public bool Enabled 
        { 
            get 
            { 
                if (properties == null)
                    getProperties();
                return (bool)properties["Enabled"]; 
            } 
        }

        public int FrequencyType 
        { 
            get 
            { 
                if (properties == null)
                    getProperties();
                // Frequency values are returned as the raw ints from the query, with no conversion
                // into another type.
                return (int)properties["FrequencyType"]; 
            } 
        }

        public int FrequencyInterval 
        { 
            get 
            { 
                if (properties == null)
                    getProperties();
                return (int)properties["FrequencyInterval"]; 
            } 
        }

        public int FrequencySubdayType 
        { 
            get 
            { 
                if (properties == null)
                    getProperties();
                return (int)properties["FrequencySubdayType"]; 
            } 
        }

        public int FrequencySubdayInterval 
        { 
            get 
            { 
                if (properties == null)
                    getProperties();
                return (int)properties["FrequencySubdayInterval"]; 
            } 
        }

        public int FrequencyRelativeInterval 
        { 
            get 
            { 
                if (properties == null)
                    getProperties();
                return (int)properties["FrequencyRelativeInterval"]; 
            } 
        }

        public int FrequencyRecurrenceFactor 
        { 
            get 
            { 
                if (properties == null)
                    getProperties();
                return (int)properties["FrequencyRecurrenceFactor"]; 
            } 
        }

        public int ActiveStartDate 
        { 
            get 
            { 
                if (properties == null)
                    getProperties();
                // Active start and end dates and times are raw ints from the query, unlike
                // DateCreated and DateModified, which are cast to DateTime.
                return (int)properties["ActiveStartDate"]; 
            } 
        }

        public int ActiveEndDate 
        { 
            get 
            { 
                if (properties == null)
                    getProperties();
                return (int)properties["ActiveEndDate"]; 
            } 
        }

        public int ActiveStartTime 
        { 
            get 
            { 
                if (properties == null)
                    getProperties();
                return (int)properties["ActiveStartTime"]; 
            } 
        }

        public int ActiveEndTime 
        { 
            get 
            { 
                if (properties == null)
                    getProperties();
                return (int)properties["ActiveEndTime"]; 
            } 
        }

        public DateTime DateCreated 
        { 
            get 
            { 
                if (properties == null)
                    getProperties();
                // A straight DateTime cast, so the column has to hold a DateTime value.
                return (DateTime)properties["DateCreated"]; 
            } 
        }

        public DateTime DateModified 
        { 
            get 
            { 
                if (properties == null)
                    getProperties();
                return (DateTime)properties["DateModified"]; 
            } 
        }

        public int VersionNumber 
        { 
            get 
            { 
                if (properties == null)
                    getProperties();
                // Like the other int properties, this is read from the row loaded by the first
                // access.
                return (int)properties["VersionNumber"]; 
            } 
        }
    }
}
