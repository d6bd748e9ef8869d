/*
 * Supplies an extra column for job lists whose source depends on implementationInfo. An integer
 * there names an existing row column by index and adds no SQL. Any other text is returned as a SQL
 * column to add, and its value is read at the current extra column position. For a column named
 * Server, the numeric value becomes a localized local or multi-server job label.
 */
namespace Quest.Toad.SqlServer.Trl.Jobs
{
    using Quest.Toad.Trl;
    using System;
    using System.Text;
    using Quest.Toad.Util;
    using Quest.FastData;

    public class JobExtraColumn : TrlExtraColumn
    {
        string implementationInfo;
        public string ImplementationInfo
        {
            get { return implementationInfo; }
            set { implementationInfo = value; }
        }
        string extraColumnName;
        /// <summary>
        /// For implementationInfo "3" the value is row[3]; for non-numeric text it is
        /// row[currentExtraColumnIndex], the slot where the added SQL column lands.
        /// </summary>
        public override object GetColumnValue(ITrl trl, FastRow row, int currentExtraColumnIndex)
        {
            int extraColumnIndex;
            object extraColumnValue;
            if (Int32.TryParse(implementationInfo, out extraColumnIndex))
            {
                extraColumnValue = row[extraColumnIndex];
            }
            else
            {
                extraColumnValue = row[currentExtraColumnIndex];
            }

            if (extraColumnValue != null && extraColumnName == "Server")
            {
                int value = 1;
                // TryParse sets value to 0 when the text is not a number, so only a value that
                // parses to exactly 1 gives Local Job.
                int.TryParse(extraColumnValue.ToString(), out value);
                if (value == 1)
                {
                    return Global.GetString(typeof(JobExtraColumn), "Local Job");
                }
                else
                {
                    return Global.GetString(typeof(JobExtraColumn), "Multi-Server Job");
                }
            }
            else
            {
                return extraColumnValue;
            }
        }
        /// <summary>
        /// Returns null for numeric implementationInfo, matching NumberOfColumns being 0, so no SQL
        /// column is requested in that case.
        /// </summary>
        public override string GetSqlColumn()
        {
            int columnIndex;
            if (Int32.TryParse(implementationInfo, out columnIndex))
            {
                return null;
            }
            else
            {
                return implementationInfo;
            }
        }
        public override int NumberOfColumns
        {
            get
            {
                int columnIndex;
                if (Int32.TryParse(implementationInfo, out columnIndex))
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }
        public JobExtraColumn(string caption, string implementationInfo, bool showByDefault, string extraColumnName)
            : base(caption, showByDefault)
        {
            this.implementationInfo = implementationInfo;
            this.extraColumnName = extraColumnName;
        }
    }
}
